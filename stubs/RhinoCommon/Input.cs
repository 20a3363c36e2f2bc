// Stand-in for RhinoCommon (the Rhino host): command prompts, answered by the next words of the running script; objects come from the selection.
using System.Globalization;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino.Input
{
    public enum GetResult { NoResult, Cancel, Nothing, Option, String = 15 }

    public static class RhinoGet
    {
        /// <summary>The next word, or Nothing/Cancel when the line is used up or the word is _Enter.</summary>
        internal static GetResult Next(bool acceptNothing, out string word)
        {
            word = RhinoApp.NextToken();
            if (word != null && !word.TrimStart('_').Equals("Enter", StringComparison.OrdinalIgnoreCase)) return GetResult.String;
            word = null;
            return acceptNothing ? GetResult.Nothing : GetResult.Cancel;
        }

        internal static Result ToResult(GetResult r) => r switch
        {
            GetResult.Nothing => Result.Nothing,
            GetResult.Cancel or GetResult.NoResult => Result.Cancel,
            _ => Result.Success
        };

        public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            var r = Next(acceptNothing, out var w);
            if (r == GetResult.String) outputString = w;
            return ToResult(r);
        }

        public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber)
        {
            var r = Next(acceptNothing, out var w);
            if (r != GetResult.String) return ToResult(r);
            if (!int.TryParse(w, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)) return Result.Cancel;
            outputNumber = v;
            return Result.Success;
        }

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber) => GetNumber(prompt, acceptNothing, ref outputNumber, double.MinValue, double.MaxValue);
        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber, double lowerLimit, double upperLimit)
        {
            var r = Next(acceptNothing, out var w);
            if (r != GetResult.String) return ToResult(r);
            if (!double.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) || v < lowerLimit || v > upperLimit) return Result.Cancel;
            outputNumber = v;
            return Result.Success;
        }

        /// <summary>The next word: the on or off prompt (or true/false, yes/no), any case.</summary>
        public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue)
        {
            var r = Next(acceptNothing, out var w);
            if (r != GetResult.String) return ToResult(r);
            bool Is(params string[] names) => names.Any(n => n.Equals(w, StringComparison.OrdinalIgnoreCase));
            if (Is(onPrompt, "true", "yes")) boolValue = true;
            else if (Is(offPrompt, "false", "no")) boolValue = false;
            else return Result.Cancel;
            return Result.Success;
        }

        /// <summary>The selected objects of the active document that pass the filter.</summary>
        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            // Only objects already selected in the active document count in this stub, and the
            // prompt is never shown; in Rhino the user can also pick objects interactively when
            // none are preselected.
            var doc = RhinoDoc.ActiveDoc;
            rhObjects = doc.Objects.GetSelectedObjects(false, false).Where(o => ObjectTable.Matches(o, filter)).Select(o => new ObjRef(doc, o.Id)).ToArray();
            if (rhObjects.Length > 0) return Result.Success;
            rhObjects = null;
            return acceptNothing ? Result.Nothing : Result.Cancel;
        }
    }
}

namespace Rhino.Input.Custom
{
    public class CommandLineOption
    {
        internal string[] List;
        public string EnglishName { get; internal set; }
        public int CurrentListOptionIndex { get; internal set; }
    }

    public abstract class GetBaseClass : IDisposable
    {
        readonly List<CommandLineOption> options = new();
        bool acceptNothing;
        GetResult result = GetResult.NoResult;
        string text;
        CommandLineOption option;
        /// <summary>
        /// The prompt is ignored in this stub; Rhino shows it on the command line.
        /// </summary>
        public void SetCommandPrompt(string prompt) { }
        public void AcceptNothing(bool enable) => acceptNothing = enable;
        public int AddOption(string englishOption) => Add(englishOption, null, 0);
        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex) => Add(englishOptionName, listValues.ToArray(), listCurrentIndex);
        int Add(string name, string[] list, int current)
        {
            options.Add(new CommandLineOption { EnglishName = name, List = list, CurrentListOptionIndex = current });
            return options.Count;
        }
        public CommandLineOption Option() => option;
        public string StringResult() => text;
        public Result CommandResult() => RhinoGet.ToResult(result);

        /// <summary>Reads the next word: a named option (with its list value as Name=Value or as the word after), else a string.</summary>
        internal GetResult Read(bool allowString)
        {
            option = null; text = null;
            result = RhinoGet.Next(acceptNothing, out var w);
            if (result != GetResult.String) return result;
            var parts = w.TrimStart('_', '-').Split(new[] { '=' }, 2);
            var o = options.FirstOrDefault(x => x.EnglishName.Equals(parts[0], StringComparison.OrdinalIgnoreCase));
            if (o == null)
            {
                text = w;
                return result = allowString ? GetResult.String : GetResult.Cancel;
            }
            if (o.List != null)
            {
                var v = (parts.Length > 1 ? parts[1] : RhinoApp.NextToken() ?? "").TrimStart('_');
                var i = Array.FindIndex(o.List, x => x.Equals(v, StringComparison.OrdinalIgnoreCase));
                if (i < 0) return result = GetResult.Cancel;
                o.CurrentListOptionIndex = i;
            }
            option = o;
            return result = GetResult.Option;
        }

        /// <summary>
        /// Does nothing in this stub, unlike RhinoCommon, where disposing a getter releases its
        /// unmanaged object.
        /// </summary>
        public void Dispose() { }
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => Read(false);
    }

    public class GetString : GetBaseClass
    {
        public GetResult GetLiteralString() => Read(true);
    }
}
