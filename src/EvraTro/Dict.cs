namespace EvraTro
{
    public static class Dict
    {
        /// <summary>
        /// The name of the language of a code of Main.Languages, in that language; an unknown code
        /// is returned as it is.
        /// </summary>
        public static string FromCode(string code)
        {
            switch (code)
            {
                case "br": return "Português (Brasil)";
                case "es": return "Español";
                case "en": return "English";
                case "it": return "Italiano";
                case "de": return "Deutsch";
                case "fr": return "Français";
                case "ru": return "Русский";
                case "pt": return "Português";
                case "la": return "Español (Latinoamérica)";
                case "pl": return "Polski";
                default: return code;
            }
        }
    }
}
