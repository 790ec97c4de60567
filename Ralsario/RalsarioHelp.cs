/*
 * Unit conversions shared by the program's pages and the screen drawing.
 */
namespace Ralsario
{
    public static class RalsarioHelp
    {
        /// <summary>
        /// 摄氏度转华氏度: 0 gives 32 and 100 gives 212.
        /// </summary>
        public static float CelsiusToFahrenheit(float celsius)
        {
            return celsius * 9f / 5f + 32f;
        }
    }
}
