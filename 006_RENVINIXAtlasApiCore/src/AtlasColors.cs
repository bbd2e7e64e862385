namespace RENVINIX.Atlas.Api.Core
{
    /// <summary>
    /// Named colour constants and two palettes built from them. Field initialisers run in textual
    /// order, so the arrays must stay below every colour they list. A colour declared after an
    /// array would be read as its default, all-zero value.
    /// </summary>
    public static class AtlasColors
    {
        #region Public Methods

        // the reason i've provided this method is because some colours such as white can't be used for printing and therefore need to be provided in grey scale. 
        public static AtlasColor GetPrintColour(AtlasColor colour)
        {
            // White-like tints are swapped for Black. Any other colour keeps its RGB but is forced
            // fully opaque. For example, alpha-128 red becomes alpha-255 red.
            return (colour == AtlasColors.White || colour == AtlasColors.GhostWhite || colour == AtlasColors.WhiteSmoke)
                ? AtlasColors.Black
                : new AtlasColor(255, colour.R, colour.G, colour.B);
        }

        #endregion
        #region Colours
        
        /// <summary>
        /// System Transparent
        /// </summary>
        public static readonly AtlasColor Transparent = new AtlasColor(0, 255, 255, 255);

        /// <summary>
        /// System White
        /// </summary>
        public static readonly AtlasColor White = new AtlasColor(255, 255, 255, 255);

        /// <summary>
        /// System GhostWhite
        /// </summary>
        public static readonly AtlasColor GhostWhite = new AtlasColor(255, 248, 248, 255);

        /// <summary>
        /// System WhiteSmoke
        /// </summary>
        public static readonly AtlasColor WhiteSmoke = new AtlasColor(255, 245, 245, 245);

        /// <summary>
        /// System Black
        /// </summary>
        public static readonly AtlasColor Black = new AtlasColor(255, 0, 0, 0);

        /// <summary>
        /// System LightGray
        /// </summary>
        public static readonly AtlasColor LightGray = new AtlasColor(255, 211, 211, 211);

        /// <summary>
        /// System DarkGray
        /// </summary>
        public static readonly AtlasColor DarkGray = new AtlasColor(255, 169, 169, 169);

        /// <summary>
        /// System Red
        /// </summary>
        public static readonly AtlasColor Red = new AtlasColor(255, 255, 0, 0);

        /// <summary>
        /// System Bisque
        /// </summary>
        public static readonly AtlasColor Bisque = new AtlasColor(255, 255, 228, 196);

        /// <summary>
        /// System Orange
        /// </summary>
        public static readonly AtlasColor Orange = new AtlasColor(255, 255, 165, 0);

        /// <summary>
        /// System Yellow
        /// </summary>
        public static readonly AtlasColor Yellow = new AtlasColor(255, 255, 255, 0);

        /// <summary>
        /// System Gold
        /// </summary>
        public static readonly AtlasColor Gold = new AtlasColor(255, 255, 215, 0);

        /// <summary>
        /// System Magenta
        /// </summary>
        public static readonly AtlasColor Magenta = new AtlasColor(255, 255, 0, 255);

        /// <summary>
        /// System Chocolate
        /// </summary>
        public static readonly AtlasColor Chocolate = new AtlasColor(255, 210, 105, 30);

        /// <summary>
        /// System Crimson
        /// </summary>
        public static readonly AtlasColor Crimson = new AtlasColor(255, 220, 20, 60);

        /// <summary>
        /// System Coral
        /// </summary>
        public static readonly AtlasColor Coral = new AtlasColor(255, 255, 127, 80);
        
        /// <summary>
        /// System HotPink
        /// </summary>
        public static readonly AtlasColor HotPink = new AtlasColor(255, 255, 105, 180);

        /// <summary>
        /// System DeepPink
        /// </summary>
        public static readonly AtlasColor DeepPink = new AtlasColor(255, 255, 20, 147);

        /// <summary>
        /// System Tomato
        /// </summary>
        public static readonly AtlasColor Tomato = new AtlasColor(255, 255, 99, 71);

        /// <summary>
        /// System Firebrick
        /// </summary>
        public static readonly AtlasColor Firebrick = new AtlasColor(255, 178, 34, 34);

        /// <summary>
        /// System Maroon
        /// </summary>
        public static readonly AtlasColor Maroon = new AtlasColor(255, 128, 0, 0);

        /// <summary>
        /// System Brown
        /// </summary>
        public static readonly AtlasColor Brown = new AtlasColor(255, 165, 42, 42);

        /// <summary>
        /// System Lime
        /// </summary>
        public static readonly AtlasColor Lime = new AtlasColor(255, 0, 255, 0);

        /// <summary>
        /// System Green
        /// </summary>
        public static readonly AtlasColor Green = new AtlasColor(255, 0, 128, 0);

        /// <summary>
        /// System LimeGreen
        /// </summary>
        public static readonly AtlasColor LimeGreen = new AtlasColor(255, 50, 205, 50);

        /// <summary>
        /// System Chartreuse
        /// </summary>
        public static readonly AtlasColor Chartreuse = new AtlasColor(255, 127, 255, 0);

        /// <summary>
        /// System PaleGreen
        /// </summary>
        public static readonly AtlasColor PaleGreen = new AtlasColor(255, 152, 251, 152);

        /// <summary>
        /// System LightSeaGreen
        /// </summary>
        public static readonly AtlasColor LightSeaGreen = new AtlasColor(255, 32, 178, 170);

        /// <summary>
        /// System GreenYellow
        /// </summary>
        public static readonly AtlasColor GreenYellow = new AtlasColor(255, 173, 255, 47);

        /// <summary>
        /// System Khaki
        /// </summary>
        public static readonly AtlasColor Khaki = new AtlasColor(255, 240, 230, 140);

        /// <summary>
        /// System LightGreen
        /// </summary>
        public static readonly AtlasColor LightGreen = new AtlasColor(255, 144, 238, 144);

        /// <summary>
        /// System Olive
        /// </summary>
        public static readonly AtlasColor Olive = new AtlasColor(255, 128, 128, 0);

        /// <summary>
        /// System Blue
        /// </summary>
        public static readonly AtlasColor Blue = new AtlasColor(255, 0, 0, 255);

        /// <summary>
        /// System DodgerBlue
        /// </summary>
        public static readonly AtlasColor DodgerBlue = new AtlasColor(255, 30, 144, 255);

        /// <summary>
        /// System CornflowerBlue
        /// </summary>
        public static readonly AtlasColor CornflowerBlue = new AtlasColor(255, 100, 149, 137);

        /// <summary>
        /// System AquaMarine
        /// </summary>
        public static readonly AtlasColor AquaMarine = new AtlasColor(255, 127, 255, 212);

        /// <summary>
        /// System Violet
        /// </summary>
        public static readonly AtlasColor Violet = new AtlasColor(255, 238, 130, 238);

        /// <summary>
        /// System LightBlue
        /// </summary>
        public static readonly AtlasColor LightBlue = new AtlasColor(255, 173, 216, 230);
        
        /// <summary>
        /// System MediumPurple
        /// </summary>
        public static readonly AtlasColor MediumPurple = new AtlasColor(255, 147, 112, 219);
        
        /// <summary>
        /// System Plum
        /// </summary>
        public static readonly AtlasColor Plum = new AtlasColor(255, 221, 160, 221);

        /// <summary>
        /// System Orchid
        /// </summary>
        public static readonly AtlasColor Orchid = new AtlasColor(255, 218, 112, 214);

        /// <summary>
        /// System Teal
        /// </summary>
        public static readonly AtlasColor Teal = new AtlasColor(255, 0, 128, 128);

        /// <summary>
        /// System BlueViolet
        /// </summary>
        public static readonly AtlasColor BlueViolet = new AtlasColor(255, 138, 43, 226);

        /// <summary>
        /// System SteelBlue
        /// </summary>
        public static readonly AtlasColor SteelBlue = new AtlasColor(255, 70, 130, 180);

        /// <summary>
        /// System Cyan
        /// </summary>
        public static readonly AtlasColor Cyan = new AtlasColor(255, 0, 255, 255);

        /// <summary>
        /// System NotePad
        /// </summary>
        public static readonly AtlasColor NotePad = new AtlasColor(255, 237, 241, 160);
        
        /// <summary>
        /// Atlas system colours.
        /// </summary>
        public static readonly AtlasColor[] AtlasSystemColours = new[]
        {
            DodgerBlue, Red, Yellow, LimeGreen, Magenta, Cyan, Orange, Chartreuse, DeepPink, PaleGreen, Violet, LightSeaGreen, LightBlue, MediumPurple, Bisque, Chocolate, CornflowerBlue, Crimson, Plum, Gold, GreenYellow, Coral, HotPink, Khaki, Orchid, LightGreen, Olive, Tomato, LightGray, Teal, Firebrick, Lime, Maroon, BlueViolet, Brown, SteelBlue, DarkGray, Green, AquaMarine
        };
        
        /// <summary>
        /// Alphabetically ordered system colours used for the colour picker.
        /// </summary>
        public static readonly AtlasColor[] AtlasSystemColoursOrdered = new[]
        {
            Black, White, Bisque, LightGray, DarkGray, Red, Crimson, Firebrick, Brown, Maroon, Tomato, Coral, Chocolate, Orange, Gold, Yellow, Khaki, PaleGreen, LightGreen, GreenYellow, Chartreuse, Lime, LimeGreen, Green, Olive,  CornflowerBlue, Teal, LightSeaGreen, Cyan, AquaMarine, LightBlue, SteelBlue, DodgerBlue, Blue, MediumPurple, BlueViolet, Orchid, Violet, Plum, HotPink, Magenta, DeepPink
        };

        #endregion
    }
}
