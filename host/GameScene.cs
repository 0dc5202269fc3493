// Builds the scene "GameScene" as its scene file would: objects, components, inspector values and wiring.
using UnityEngine;

namespace Host
{
    public static class GameScene
    {
        public static void Build()
        {
        }
    }
}
