using System;

namespace ManageableServicesConsole.UserControls
{
    /// <summary>
    /// Data of a routing-related event.
    /// </summary>
    public class RoutingEventArgs : EventArgs
    {
    }
}
