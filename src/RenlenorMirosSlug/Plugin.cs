/*
 * Registers the MirosSlug BepInEx plugin, whose constructor hooks RainWorld.OnModsInit. After the
 * game's own setup, that hook installs the graphics and player hooks and loads the mod's sprite
 * atlas.
 */
using BepInEx;
using UnityEngine;

namespace renlenor.MirosSlug
{
    [BepInPlugin("renlenor.mirosslug", "The MirosSlug", "1.0.0")]
    public class MirosSlugMod : BaseUnityPlugin
    {
        bool loaded = false;

        MirosSlugMod()
        {
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;
        }

        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig(self);
            try
            {
                Hook.PlayerGraphicsHook.OnModInit();
                Hook.PlayerHook.OnModInit();
                
                // The flag guards only the atlas load, and both hook setups above run on every
                // call.
                if (!loaded)
                {
                    Futile.atlasManager.LoadAtlas("atlases/mirosslug");
                    loaded = true;
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged, not rethrown, so any hooks installed before the failure stay
                // in place.
                Logger.LogError("MirosSlug Init Failed");
                Logger.LogError(ex.Message);
                Logger.LogError(ex.StackTrace);
                
            }
        }
    }
}
