namespace com.Drareno.Model
{
    /// <summary>
    /// One entry of a picklist: Index is what the database stores, Name and Value describe it.
    /// </summary>
    public class Picklist
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public Picklist(int index, string name, string value)
        {
            Index = index;
            Name = name;
            Value = value;
        }
    }
}
