// Builds the scene "MainMenu" as its scene file would: objects, components, inspector values and wiring.
using UnityEngine;

namespace Host
{
    public static class MainMenuScene
    {
        public static void Build()
        {
        }
    }
}
