namespace Autodesk.Dorvanex.Diagnostics
{
    /// <summary>
    /// Default metrics name is "dorvanex" until a setter call replaces it.
    /// </summary>
    public class MetricsMetadata : IMetricsMetadata
    {
        private string _name = "dorvanex";

        public string Name
        {
            get { return this._name; }
            set
            {
                // Checked before assigning, so a rejected value leaves the previous name in place.
                Guard.IsNullOrWhiteSpace(value, "metrics name");
                this._name = value;
            }
        }
    }
}
