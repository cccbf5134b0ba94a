namespace Product.B2B
{
    public sealed class LoginBrushKeys
    {
        public static string DefaultKey = "";

        /// <summary>
        /// Login line1 brush key.
        /// </summary>
        public static string Line1
        {
            get;
        } = "Brush.Line1";

        /// <summary>
        /// Login line2 brush key.
        /// </summary>
        public static string Line2
        {
            get;
        } = "Brush.Line2";

        /// <summary>
        /// Login line3 brush key.
        /// </summary>
        public static string Line3
        {
            get;
        } = "Brush.Line3";

        /// <summary>
        /// Login Background1 brush key.
        /// </summary>
        public static string Background1
        {
            get;
        } = "Brush.Background1";

        /// <summary>
        /// Login Background2 brush key.
        /// </summary>
        public static string Background2
        {
            get;
        } = "Brush.Background2";

        /// <summary>
        /// Login Background3 brush key.
        /// </summary>
        public static string Background3
        {
            get;
        } = "Brush.Background3";

        /// <summary>
        /// Login Background4 brush key.
        /// </summary>
        public static string Background4
        {
            get;
        } = "Brush.Background4";

        /// <summary>
        /// Login Background5 brush key.
        /// </summary>
        public static string Background5
        {
            get;
        } = "Brush.Background5";

        /// <summary>
        /// Login Background6 brush key.
        /// </summary>
        public static string Background6
        {
            get;
        } = "Brush.Background6";

        /// <summary>
        /// Login Background7 brush key.
        /// </summary>
        public static string Background7
        {
            get;
        } = "Brush.Background7";

        /// <summary>
        /// Login Foreground1 brush key.
        /// </summary>
        public static string Foreground1
        {
            get;
        } = "Brush.Foreground1";

        /// <summary>
        /// Login Foreground2 brush key.
        /// </summary>
        public static string Foreground2
        {
            get;
        } = "Brush.Foreground2";

        /// <summary>
        /// Login Foreground3 brush key.
        /// </summary>
        public static string Foreground3
        {
            get;
        } = "Brush.Foreground3";

        /// <summary>
        /// Login Foreground4 brush key.
        /// </summary>
        public static string Foreground4
        {
            get;
        } = "Brush.Foreground4";

        /// <summary>
        /// Login Foreground5 brush key.
        /// </summary>
        public static string Foreground5
        {
            get;
        } = "Brush.Foreground5";

        /// <summary>
        /// Login Foreground6 brush key.
        /// </summary>
        public static string Foreground6
        {
            get;
        } = "Brush.Foreground6";
    }
}
