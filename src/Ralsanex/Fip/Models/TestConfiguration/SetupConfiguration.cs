namespace Ralsanex.Fip.Models.TestConfiguration
{
    /// <summary>
    /// A factory test configuration offered to the user, named by its key.
    /// </summary>
    public class SetupConfiguration
    {
        public SetupConfiguration(string key, string name)
        {
            Key = key;
            Name = name;
        }

        /// <summary>
        /// AnalysisSetupFactory.Create accepts this key in any case and throws on any other.
        /// </summary>
        public string Key { get; }

        public string Name { get; }
    }
}
