/*
 * Attaches a MirosGraphics companion to each PlayerGraphics whose player's slugcat name is exactly
 * "MirosSlug", and forwards the five graphics calls to it. OnModInit creates the table and
 * registers the On hooks, so it must run before any PlayerGraphics is built, and only once: each
 * call adds the five hooks again. Every hook runs the game's own method first. Then, only for
 * graphics found in allGraphics, it calls the matching MirosGraphics method, so the companion
 * works on sprites the game has already created, drawn, parented or coloured. Other slugcats never
 * enter the table and pass through unchanged.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace renlenor.MirosSlug.Hook
{
    public class PlayerGraphicsHook
    {
        /// <summary>
        /// Keys are held weakly, so an entry lives no longer than its PlayerGraphics and never
        /// needs removing.
        /// </summary>
        public static ConditionalWeakTable<PlayerGraphics, MirosGraphics> allGraphics;

        public static void OnModInit()
        {
            allGraphics = new();
            On.PlayerGraphics.ctor += PlayerGraphics_ctor;
            On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
            On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
            On.PlayerGraphics.AddToContainer += PlayerGraphics_AddToContainer;
            On.PlayerGraphics.ApplyPalette += PlayerGraphics_ApplyPalette;
        }

        private static void PlayerGraphics_ctor(On.PlayerGraphics.orig_ctor orig, PlayerGraphics self, PhysicalObject ow)
        {
            orig(self, ow);

            if(self.player.slugcatStats.name.value == "MirosSlug")
                allGraphics.Add(self, new MirosGraphics(self));
        }

        private static void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // The game's InitiateSprites calls AddToContainer, which passes through the
            // AddToContainer hook. So MirosGraphics.AddToContainer is reached before
            // graphics.InitiateSprites adds its sprites to the game's 12.
            orig(self, sLeaser, rCam);
            if(allGraphics.TryGetValue(self, out var graphics))
                graphics.InitiateSprites(sLeaser, rCam);
        }

        private static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);
            if(allGraphics.TryGetValue(self, out var graphics))
                graphics.DrawSprite(sLeaser, rCam, timeStacker, camPos);
        }

        private static void PlayerGraphics_AddToContainer(On.PlayerGraphics.orig_AddToContainer orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
        {
            orig(self, sLeaser, rCam, newContainer);
            if(allGraphics.TryGetValue(self, out var graphics))
                graphics.AddToContainer(sLeaser, rCam, newContainer);
        }

        private static void PlayerGraphics_ApplyPalette(On.PlayerGraphics.orig_ApplyPalette orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            orig(self, sLeaser, rCam, palette);
            if(allGraphics.TryGetValue(self, out var graphics))
                graphics.ApplyPalette(sLeaser, rCam, palette);
        }
    }
}
