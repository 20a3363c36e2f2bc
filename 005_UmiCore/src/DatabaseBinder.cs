/*
 * A reflection Binder whose only working member is ChangeType. ChangeType coerces raw database
 * values into Nullable<double>, Nullable<int>, bool or string. Every other override throws
 * NotImplementedException, so any call that needs the binder to pick a field, method or property
 * fails.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Umi.Core
{
    internal class DatabaseBinder : Binder
    {
        public override FieldInfo BindToField(
            BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture) {
            throw new NotImplementedException();
        }

        public override MethodBase BindToMethod(
            BindingFlags bindingAttr,
            MethodBase[] match,
            ref object[] args,
            ParameterModifier[] modifiers,
            CultureInfo culture,
            string[] names,
            out object state) {
            throw new NotImplementedException();
        }

        public override object ChangeType(object value, Type type, CultureInfo culture) {
            if (type == typeof(double?)) {
                try {
                    return Convert.ToDouble(value);
                } catch {
                    return 0.0;
                }
            }

            if (type == typeof(int?)) {
                try {
                    // The same rule holds for integers. A failed conversion, including one that
                    // overflows Int32, yields 0.
                    return Convert.ToInt32(value);
                } catch {
                    return 0;
                }
            }

            if (type == typeof(bool)) {
                // Only a boxed int takes this branch. A long 1, the usual shape of a SQLite
                // integer, falls through to ToString, becomes "1", and maps to true.
                if (value is int) {
                    return (int)value != 0;
                }
                // A null value throws NullReferenceException here, and so does a null value in the
                // string branch below.
                var str = value.ToString();
                if (str == "1") {
                    return true;
                }
                if (str == "0") {
                    return false;
                }
                bool ret;
                // TryParse accepts "True" or "false" in any letter case. Any other text, such as
                // "yes", leaves ret at its default of false.
                bool.TryParse(str, out ret);
                return ret;
            }

            if (type == typeof(string)) {
                return value.ToString() ?? "";
            }

            // Any target type other than the four handled above is rejected here.
            throw new ArgumentException(
                "The UMI database binder only supports the target types Nullable<Double>, Nullable<Int32>, Boolean, and String.",
                "type");
        }

        public override void ReorderArgumentArray(ref object[] args, object state) {
            throw new NotImplementedException();
        }

        public override MethodBase SelectMethod(
            BindingFlags bindingAttr, MethodBase[] match, Type[] types, ParameterModifier[] modifiers) {
            throw new NotImplementedException();
        }

        public override PropertyInfo SelectProperty(
            BindingFlags bindingAttr,
            PropertyInfo[] match,
            Type returnType,
            Type[] indexes,
            ParameterModifier[] modifiers) {
            throw new NotImplementedException();
        }
    }
}
