namespace BelneLia.APED.ApedDataProvider
{
    /// <summary>
    /// The sundry data item saying that a databank holds pure data.
    /// </summary>
    public class PureDatabankInfoObject : IDatabaseObject
    {
        public const string ItemType = "PureDatabankInfo";

        private string myName;
        private string myValue;

        public PureDatabankInfoObject(string name, string value)
        {
            myName = name;
            myValue = value;
        }

        /// <summary>
        /// The name of a databank's pure data entry in the sundry data.
        /// </summary>
        public static string GetSundryDataTableEntryName(string databankName)
        {
            return "PURE_" + databankName;
        }

        public string Name
        {
            get { return myName; }
        }

        public string Value
        {
            get { return myValue; }
        }
    }
}
