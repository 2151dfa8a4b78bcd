namespace com.Drareno.Model
{
    /// <summary>
    /// A note's tags, kept as the text stored in Note.Tag.
    /// </summary>
    public class Tag
    {
        private readonly string tag;

        public Tag() : this(string.Empty) { }

        public Tag(string tag)
        {
            this.tag = tag;
        }

        public override string ToString()
        {
            return tag;
        }
    }
}
