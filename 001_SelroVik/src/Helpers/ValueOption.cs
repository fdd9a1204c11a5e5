namespace SelroVik.Helpers
{
    /// <summary>
    /// A choice of a picker: a shown name and its value; null is the "any" choice.
    /// </summary>
    public class ValueOption
    {
        public ValueOption(string name, int? value = null)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public int? Value { get; }

        public override string ToString() => Name;
    }
}
