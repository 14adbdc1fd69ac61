/*
 * Contract for saving, writing, loading and reading a ConfigList through files or strings.
 */
namespace BaseTools.Configuration
{
	public interface IConfig
	{
		void SaveConfiguration(string filename, ConfigList lst);

		string WriteConfiguration(ConfigList lst);

		ConfigList LoadConfiguration(string filename);
        ConfigList ReadConfiguration(string data);
	}
}
