namespace BelneLia.APED.ApedDataProvider
{
    /// <summary>
    /// The sundry data item, named after a databank, saying that it holds interaction parameters.
    /// </summary>
    public class InteractionParameterDatabankInformationObject : IDatabaseObject
    {
        public const string ItemType = "InteractionParameterDatabankInfo";

        private string myName;
        private string myValue;

        public InteractionParameterDatabankInformationObject(string name, string value)
        {
            myName = name;
            myValue = value;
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
