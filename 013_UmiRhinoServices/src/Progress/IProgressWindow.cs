/*
 * Exposes a progress window's WPF Dispatcher and view model, and lets callers close it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Rhino;

namespace Umi.RhinoServices.Progress
{
    internal interface IProgressWindow
    {
        Dispatcher Dispatcher { get; }

        ProgressWindowViewModel ViewModel { get; }

        void Close();
    }
}
