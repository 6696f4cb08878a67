namespace BelneLia.APED
{
    public class CompoundPropertyGateway : ICompoundPropertyGateway
    {
        private IDatabankCollection myDatabanks;

        public CompoundPropertyGateway()
        {
        }

        public IDatabankCollection Databanks
        {
            get { return myDatabanks; }
            set { myDatabanks = value; }
        }
    }
}
