/*
 * One-way WPF converter that checks whether a RunStatus holds every flag of the status given as
 * the converter parameter, and returns a bool or, for Visibility targets, Visible or Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Umi.RhinoServices.Energy.SimulationControlInterface
{
	internal class RunStatusConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var actualStatus = (RunStatus) value;
			var desiredStatus = (RunStatus) parameter;

			// Every bit of the desired status must be set in the actual status, so a parameter of
			// zero matches any value.
			var isDesired = (desiredStatus & actualStatus) == desiredStatus;

			if (targetType != typeof(Visibility)) return isDesired;
			return !isDesired ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
