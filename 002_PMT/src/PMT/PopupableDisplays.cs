/*
 * Lets any number of displays share one static event so that opening one popup closes all the
 * others. Each instance subscribes in its constructor, and OpenedMyPopup raises the event with
 * itself as sender. Every other instance then runs its CloseMyPopup override. CloseAllPopups
 * raises it with a null sender, which closes every subscriber, and then stops the extra monitoring
 * reads.
 */
using RALVEVIK;
using System;
using System.Windows;

namespace NORDATIX
{
    public class PopupableDisplays : PropertyChangedViewModelBase
    {
        internal PopupableDisplays()
        {
            EventOtherPopupOpened += PopupableDisplays_EventOtherPopupOpened;

        }

        ~PopupableDisplays()
        {
            EventOtherPopupOpened -= PopupableDisplays_EventOtherPopupOpened;
        }

        private void PopupableDisplays_EventOtherPopupOpened(object sender, string e)
        {
            // The opener gets its own broadcast too, so it skips itself here.
            if (sender != this)
            {
                CloseMyPopup();
            }
        }

        protected void OpenedMyPopup()
        {
            EventOtherPopupOpened?.Invoke(this, "other pop up opened");
        }

        public static void CloseAllPopups()
        {
            EventOtherPopupOpened?.Invoke(null, "close all popups");
            XbotsMonitor.ReadAdditionalXBOTInfo = false;
            FlywaysMonitorWorker.ReadAdditionalFlywayInfo = false;
            System.Console.WriteLine("stopped monitoring payload status");
        }

        protected virtual void CloseMyPopup()
        {

        }

        private static event EventHandler<string> EventOtherPopupOpened;

        public void DisposeOfThisDisplay()
        {
            EventOtherPopupOpened -= PopupableDisplays_EventOtherPopupOpened;
        }

    }
}
