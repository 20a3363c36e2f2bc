/*
 * Holds one fixed local directory path for temporary energy files.
 */
namespace Umi.Energy {
    public static class Constants {
        public const string TempFileDir = @"C:\umi\temp\energy";
    }
}
