namespace NorleZo.Common
{
    public static class NullableExtensions
    {
        // the given text when the value is set, else an empty string
        public static string ReturnIfNotNull<T>(this T? value, string text) where T : struct => value.HasValue ? text : string.Empty;
    }
}
