/*
 * TheBoardStyleManager lazily creates one shared manager. GetAllStyles builds its list on the
 * first call and afterwards returns that same list, which holds one default style.
 */
using System.Collections.Generic;

namespace ZalveRo.Core
{
    using ZalveRo.Core.Board;

    class BoardStyleManager
    {
        List<BoardStyle> styles = null;

        private static BoardStyleManager theStyleManager = null;

        internal List<BoardStyle> GetAllStyles()
        {
            if (styles == null)
            {
                styles = new List<BoardStyle>();
                styles.Add(StyleFactory.CreateDefaultStyle());
            }
            
            return styles;
        }

        internal BoardStyle GetCurrentStyle()
        {
            // Builds a fresh default on each call, so the result is never the object held in the
            // GetAllStyles list.
            return StyleFactory.CreateDefaultStyle();
        }

        internal static BoardStyleManager TheBoardStyleManager
        {
            get
            {
                if (theStyleManager == null)
                {
                    theStyleManager = new BoardStyleManager();
                }

                return theStyleManager;
            }
        }
    }
}
