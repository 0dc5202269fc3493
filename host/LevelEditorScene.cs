// Builds the scene "LevelEditor" as its scene file would: objects, components, inspector values and wiring.
using UnityEngine;

namespace Host
{
    public static class LevelEditorScene
    {
        public static void Build()
        {
        }
    }
}
