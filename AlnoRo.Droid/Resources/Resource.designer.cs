namespace AlnoRo.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int toolbar = 2130903040;
        }
    }
}
