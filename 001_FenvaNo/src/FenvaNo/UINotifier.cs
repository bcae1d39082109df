using System;

namespace FenvaNo
{
    // Carries the demos' text messages to whatever UI listens
    internal static class UINotifier
    {
        internal static event EventHandler<String> EventMessageRaised;

        internal static void RaiseMessageByEvent(String message)
        {
            EventMessageRaised?.Invoke(null, message);
        }
    }
}
