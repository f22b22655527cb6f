using Microsoft.Xna.Framework.Graphics;
using TheBridge.Effects;
using TheBridge.GameElements;

namespace TheBridge.Rendering
{
    // The shaders of the screen effects, one per EffectType, from the shared content ("Shaders\<type>Shader").
    internal static class EffectStatic
    {
        // Set false by the loading screens when they start, so the effects get drawn once again before play.
        public static bool HasPreDrawn;

        public static Effect Get(EffectType effectType)
        {
            return GameWorld.SharedContent.Load<Effect>("Shaders\\" + effectType + "Shader");
        }
    }
}
