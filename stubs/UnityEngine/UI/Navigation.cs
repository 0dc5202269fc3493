// Stand-in for UnityEngine.UI.Navigation (headless engine stub): the navigation mode and explicit neighbours.
using System;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        Mode m_Mode;
        /// <summary>
        /// Only the down and right neighbours are held; Unity's Navigation also has up and left.
        /// </summary>
        Selectable m_SelectOnDown, m_SelectOnRight;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

        public static Navigation defaultNavigation { get { var n = new Navigation(); n.m_Mode = Mode.Automatic; return n; } }
    }
}
