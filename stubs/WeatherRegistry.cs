// Stand-in for WeatherRegistry: the known weathers, each level's current weather, and resolving a
// weather name from a config string.
namespace WeatherRegistry
{
    public class Weather(string name)
    {
        public string Name => name;
    }

    public static class WeatherManager
    {
        public static readonly List<Weather> Weathers = new();
        public static readonly Dictionary<SelectableLevel, Weather> CurrentWeathers = new();
        public static Weather GetCurrentWeather(SelectableLevel level) => CurrentWeathers.GetValueOrDefault(level);
    }

    public static class ConfigHelper
    {
        public static List<Weather> ResolveStringToWeathers(string str) =>
            WeatherManager.Weathers.FindAll(w => string.Equals(w.Name, str.Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
