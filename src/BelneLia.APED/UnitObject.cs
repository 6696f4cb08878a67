namespace BelneLia.APED
{
    /// <summary>
    /// A unit of measure of a database: a value in it times Factor plus Offset is the value in
    /// the quantity's base unit.
    /// </summary>
    public class UnitObject
    {
        private int myId;
        private string myName;
        private string myQuantity;
        private double myFactor;
        private double myOffset;

        public UnitObject(int id, string name, string quantity, double factor, double offset)
        {
            myId = id;
            myName = name;
            myQuantity = quantity;
            myFactor = factor;
            myOffset = offset;
        }

        public int Id
        {
            get { return myId; }
        }

        public string Name
        {
            get { return myName; }
        }

        public string Quantity
        {
            get { return myQuantity; }
        }

        public double Factor
        {
            get { return myFactor; }
        }

        public double Offset
        {
            get { return myOffset; }
        }
    }
}
