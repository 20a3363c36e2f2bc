namespace Umi.Mobility
{
    /// <param name="msg">
    /// Message to be reported to the user. Supports the use of string
    /// formatting arguments if vars are supplied. Never place formatting
    /// arguments in msg except as a direct argument to vars.
    /// </param>
    /// <param name="vars">
    /// Optional arguments to format the message
    /// </param>
    internal delegate void ReportDelegate(string msg, params object[] vars);
}
