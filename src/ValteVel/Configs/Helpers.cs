using System.Collections.Generic;

namespace ValteVel.Configs
{
    static class Helpers
    {
        // Splits at the first '=' only: a saved secret is base64 and may end in '='.
        public static Dictionary<string, string> CfgToDictionary(string[] lines)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                int index = line.IndexOf('=');
                if (index > 0)
                    properties[line.Substring(0, index)] = line.Substring(index + 1);
            }
            return properties;
        }
    }
}
