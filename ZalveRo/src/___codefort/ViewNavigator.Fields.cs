/*
 * Holds the ViewNavigator state together with a set of small declarations. The constructor keeps
 * the root grid and top bar that Show fills, and stores itself in the static current field, so the
 * last navigator constructed is the one kept there. ModuleHost caches the running assembly's
 * manifest module once; StringDecoder.aef returns its argument unchanged. The remaining enums and
 * skin classes only declare names and static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows.Controls;
using System.Management;


using ZalveRo.UI.Controls;

namespace ___codefort
{ 
    internal sealed partial class ViewNavigator
    {
        Grid rootGrid;
        TopBar topbar;
        static ViewNavigator current;
        /// <summary>
        /// Show clears this stack before every push, so it never holds more than one view.
        /// </summary>
        Stack<UserControl> viewStack = new Stack<UserControl>();
        Dictionary<PanelKind, UserControl> panels = new Dictionary<PanelKind, UserControl>();
        public ViewNavigator(Grid rootGrid, TopBar topbar)
        {
            this.rootGrid = rootGrid;
            this.topbar = topbar;
            current = this;
        }
        static ViewNavigator()
        {
        }
    }

    internal static class ModuleHost
    {
        internal static Module ExecutingModule;
        static ModuleHost()
        {
            // Runs once in the static constructor, before ExecutingModule is first read.
            ExecutingModule = Assembly.GetExecutingAssembly().ManifestModule;
        }
    }

    internal static class StringDecoder
    {
        static StringDecoder()
        {
        }

        internal static string aef(string s)
        {
            return s;
        }
    }
    
}
namespace ___codefort {

    internal enum Tier
    {

        First = 0,

        Second = 1,

        Third = 2,

        Fourth = 3,

        Fifth = 4
    }

    internal enum Phase
    {

        Alpha = 0,

        Beta = 1,

        Gamma = 2,

        Delta = 3,

        Epsilon = 4,

        Zeta = 5,

        Eta = 6,
    }


    /// <summary>
    /// Observer callbacks for a move at a board position, a progress value with a flag, or a
    /// failure with its exception, each passing sender and source as object.
    /// </summary>
    internal interface IGameObserver
    {
        void NotifyMove(object sender, object source, ZalveRo.Core.Board.Position position);
        void NotifyProgress(object sender, object source, float value, bool flag);
        void NotifyFailure(object sender, object source, Exception ex);
    }

    
    public enum PanelKind
    {
        Main,
        Side,
        Overlay
    }

    internal enum SettingKey
    {

        Rules = 0,

        Name = 1,

        Opponent = 2,

        Quality = 3,

        Timer = 4,

        Sound = 5,

        Visible = 6,

        BoardSize = 7,

        Undo = 8,

        Hints = 9,

        Grid = 10,

        Jitter = 11,

        Indicator = 12,

        Language = 13,

        Kibitz = 14,

        Notation = 15
    }

    /// <summary>
    /// Every value is a distinct power of two, so combinations can be tested with a bitwise AND.
    /// </summary>
    [Flags]
    internal enum ViewFlags
    {
        Visible = 1,
        Enabled = 2,
        Locked = 16,
        Hidden = 32,
        Pinned = 256
    }

    internal sealed class SkinDefault
    {
        public static SkinDefault Default;
    }

    internal sealed class SkinDark
    {
        public static SkinDark Dark;
    }

    internal sealed class SkinLight
    {
        public static SkinLight Light;
    }

    internal sealed class SkinWood
    {
        public static SkinWood Wood;
    }

    internal sealed class SkinClassic
    {
        public static SkinClassic Classic;
    }

    /// <summary>
    /// This enum is a different type from the board Stone with IsPass used by the UI controls; code
    /// inside this namespace that names Stone gets this enum.
    /// </summary>
    internal enum Stone
    {

        North = 0,

        East = 1,

        South = 2,

        West = 3,

        Center = 4,

        Corner = 5,

        Edge = 6
    }
}
