/*
 * Maps an adapter name to a new, default-constructed adapter settings record of the matching type,
 * so callers can choose an adapter by the string names defined in ConnectionSettings.
 */
namespace RICBox.Core
{
    public abstract record AdapterSettings : IAdapterSettings
    {

        public static IAdapterSettings New(string adapterName)
        {
            IAdapterSettings settings;

            // The match is on exact string values, so "ftdi" or "FTDI " falls to the default
            // branch; any name outside the seven constants yields null rather than throwing.
            switch (adapterName)
            {
                case ConnectionSettings.Emulator:
                    settings = new EmulatorSettings();
                    break;
                case ConnectionSettings.FTDI:
                    settings = new FtdiSettings();
                    break;
                case ConnectionSettings.Aardvark:
                    settings = new AardvarkSettings();
                    break;
                case ConnectionSettings.SSC:
                    settings = new SscAdapterSettings();
                    break;
                case ConnectionSettings.RSense:
                    settings = new RSenseAdapterSettings();
                    break;
                case ConnectionSettings.DeVaSys:
                    settings = new DevasysSettings();
                    break;
                case ConnectionSettings.Raa2pevk:
                    settings = new Raa2pevkAdapterSettings();
                    break;
                default:
                    return null;
            }
            return settings;
        }
    }
}
