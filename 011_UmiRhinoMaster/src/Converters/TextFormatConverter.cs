/*
 * Converts a text display state into either a brush or a font weight for WPF bindings. The state
 * comes straight from a TextMode value or from a bool error flag. When the flag is true, the
 * binding parameter supplies the state, either as a TextMode or as the name of one. The requested
 * target type then decides whether a brush or a weight is returned.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Umi.RhinoMaster.Converters
{
    class TextFormatConverter : IValueConverter
    {
        /// <summary>
        /// The four brushes have defaults but are settable, so XAML can override each colour where
        /// the converter is declared as a resource.
        /// </summary>
        public TextFormatConverter()
        {
            this.DefaultBrush = new SolidColorBrush(Colors.Aqua);
            this.ErrorBrush = new SolidColorBrush(Colors.DarkRed);
            this.NormalBrush = new SolidColorBrush(Colors.Black);
            this.ReadOnlyBrush = new SolidColorBrush(Colors.Gray);
        }

        public Brush DefaultBrush { get; set; }
        public Brush ErrorBrush { get; set; }
        public Brush NormalBrush { get; set; }
        public Brush ReadOnlyBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false error flag leaves this Normal, so it yields NormalBrush and a normal weight.
            var mode = TextMode.Normal;
            if (value == null)
            {
                return null;
            }
            if (value is TextMode)
            {
                mode = (TextMode)value;
            }
            else if (value is bool)
            {
                bool isError = (bool)value;
                if (isError)
                {
                    // With value true and parameter "Error", Enum.TryParse sets mode to Error,
                    // giving ErrorBrush or FontWeights.Bold. A null or unrecognised parameter
                    // string makes TryParse fail, which throws.
                    if (parameter is TextMode)
                    {
                        mode = (TextMode)parameter;
                    }
                    else if (!Enum.TryParse(parameter as string, out mode))
                    {
                        throw new ArgumentException(string.Format("Unknown parameter '{0}' in text format converter", parameter), "parameter");
                    }
                }
            }
            else
            {
                throw new NotSupportedException(string.Format("Unknown source type '{0}' in TextFormatConverter", value.GetType()));
            }
            // Any mode with no brush of its own falls through to NormalBrush.
            if (targetType == typeof(Brush))
            {
                if (mode == TextMode.DefaultValue)
                {
                    return DefaultBrush;
                }
                else if (mode == TextMode.Error)
                {
                    return ErrorBrush;
                }
                else if (mode == TextMode.ReadOnly)
                {
                    return ReadOnlyBrush;
                }
                else
                {
                    return NormalBrush;
                }
            }
            else if (targetType == typeof(FontWeight))
            {
                // Only the Error mode changes the weight; every other mode, including DefaultValue
                // and ReadOnly, stays normal.
                if (mode == TextMode.Error)
                {
                    return FontWeights.Bold;
                }
                else
                {
                    return FontWeights.Normal;
                }
            }
            else
            {
                throw new NotSupportedException(string.Format("Unknown target type '{0}' in TextFormatConverter", targetType));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
