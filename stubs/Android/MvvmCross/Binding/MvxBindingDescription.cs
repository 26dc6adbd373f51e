// Stand-in for MvvmCross 4's binding descriptions (MvvmCross.Binding.Bindings) and the Swiss syntax of local:MvxBind.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.Bindings
{
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }

        public string SourcePath { get; set; } = "";

        public IMvxValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public object FallbackValue { get; set; }

        public object CommandParameter { get; set; }

        public MvxBindingMode Mode { get; set; }

        // A converter registered by name (class name less "ValueConverter"/"Converter"); unknown names convert nothing.
        public static IMvxValueConverter FindConverter(string name)
        {
            IMvxValueConverterLookup lookup;
            var converter = Mvx.TryResolve(out lookup) ? lookup.Find(name) : null;
            if (converter == null)
            {
                Mvx.Trace("MvxBind: no converter named {0}", name);
            }
            return converter;
        }
    }

    // "Text RunDistance, Converter=Length, ConverterParameter=metric; Click StartRunCommand, CommandParameter=week"
    public static class MvxSwissBindingParser
    {
        public static IEnumerable<MvxBindingDescription> Parse(string text)
        {
            foreach (var part in Split(text, ';'))
            {
                var clauses = Split(part, ',');
                var head = clauses[0].Trim();
                if (head.Length == 0)
                {
                    continue;
                }
                var space = head.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
                var path = space < 0 ? "" : head.Substring(space).Trim();
                var description = new MvxBindingDescription
                {
                    TargetName = space < 0 ? head : head.Substring(0, space),
                    SourcePath = path == "." ? "" : path
                };
                // "Click CommandParameter(RemoveIntervalCommand, CurrentInterval)": the command runs with the second path's value
                if (path.StartsWith("CommandParameter(") && path.EndsWith(")"))
                {
                    var paths = Split(path.Substring(17, path.Length - 18), ',');
                    description.SourcePath = paths[0].Trim();
                    description.CommandParameter = new MvxSourcePath(paths[1].Trim(), false, () => { });
                }
                foreach (var clause in clauses.Skip(1))
                {
                    var equals = clause.IndexOf('=');
                    if (equals < 0)
                    {
                        continue;
                    }
                    // Every value stays a string, quoted or not, where MvvmCross parses unquoted
                    // numbers, true, false and null into typed values.
                    var value = Unquote(clause.Substring(equals + 1).Trim());
                    switch (clause.Substring(0, equals).Trim())
                    {
                        case "Converter":
                            description.Converter = MvxBindingDescription.FindConverter(value);
                            break;
                        case "ConverterParameter":
                            description.ConverterParameter = value;
                            break;
                        case "FallbackValue":
                            description.FallbackValue = value;
                            break;
                        case "CommandParameter":
                            description.CommandParameter = value;
                            break;
                        case "Mode":
                            description.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true);
                            break;
                    }
                }
                yield return description;
            }
        }

        // Splits at the separator outside quotes and brackets.
        static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            var depth = 0;
            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '[' || c == '(')
                {
                    depth++;
                }
                else if (c == ']' || c == ')')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            parts.Add(current.ToString());
            return parts;
        }

        static string Unquote(string value)
        {
            return value.Length > 1 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0]
                ? value.Substring(1, value.Length - 2)
                : value;
        }
    }
}
