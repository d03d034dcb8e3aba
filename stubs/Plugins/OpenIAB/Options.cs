// Stand-in for OpenIAB (OnePF): Options, OptionsVerifyMode, SearchStrategy and OpenIAB_Android, the settings passed to init (held, not acted on).
using System.Collections.Generic;

namespace OnePF
{
    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public string[] availableStoreNames;
        public string[] prefferedStoreNames;
        public Dictionary<string, string> storeKeys;
        public SearchStrategy storeSearchStrategy;
    }

    public enum OptionsVerifyMode
    {
        VERIFY_SKIP
    }

    public enum SearchStrategy
    {
        INSTALLER_THEN_BEST_FIT
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }
}
