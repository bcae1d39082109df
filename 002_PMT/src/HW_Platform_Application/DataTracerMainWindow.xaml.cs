/*
 * A window that creates its view model on construction and disposes of it when the window is
 * closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.Sockets;
using System.ComponentModel;

namespace NORDATIX
{
    public partial class DataTracerMainWindow : Window
    {
        public DataTracerMainWindow()
        {
            InitializeComponent();
            DataContext = new DataTracerMainWindowViewModel();
        }
        private void DataTraceMainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The cast relies on DataContext still holding the view model set in the constructor;
            // any other type would throw an InvalidCastException here.
            DataTracerMainWindowViewModel dataContext = (DataTracerMainWindowViewModel)DataContext;
            dataContext.Dispose();
        }
    }
}
