/*
 * Declares the handler signature for events that carry RoutingEventArgs data.
 */
namespace ManageableServicesConsole.UserControls
{
    public delegate void RoutingEventHandler(object sender, RoutingEventArgs e);
}
