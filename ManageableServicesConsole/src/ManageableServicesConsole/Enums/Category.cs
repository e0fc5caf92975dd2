namespace ManageableServicesConsole.Enums
{
    /// <summary>
    /// The category of a repository variable, stored as a number and shown by name.
    /// </summary>
    public enum Category
    {
        /// <summary>A Visual Basic expression.</summary>
        Variables = 0,
        /// <summary>A workflow (XAML).</summary>
        Activity = 1,
        /// <summary>A routing-service configuration (XML).</summary>
        Routing = 2
    }
}
