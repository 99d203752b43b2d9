// Stand-in for MonoMod's generated On.* hooks: each hooked game method runs its own body inside all its hooks, the newest outermost.
using System;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;

static class Hooks
{
    public static T Run<T>(Delegate hooks, T body) where T : Delegate
    {
        foreach (var hook in hooks?.GetInvocationList() ?? new Delegate[0])
        {
            var args = typeof(T).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            body = Expression.Lambda<T>(Expression.Invoke(Expression.Constant(hook), args.Prepend<Expression>(Expression.Constant(body, typeof(T)))), args).Compile();
        }
        return body;
    }
}

namespace On
{
    /// <summary>
    /// HookGen makes each hook an event whose += installs a detour. Here it is a plain static
    /// delegate field, which Hooks.Run reads afresh on every call.
    /// </summary>
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public static Action<orig_OnModsInit, global::RainWorld> OnModsInit;
    }

    public static class Player
    {
        public delegate void orig_ctor(global::Player self, AbstractCreature abstractCreature, World world);
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void orig_Jump(global::Player self);
        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, PhysicalObject obj);
        public delegate void orig_Stun(global::Player self, int st);
        public static Action<orig_ctor, global::Player, AbstractCreature, World> ctor;
        public static Action<orig_Update, global::Player, bool> Update;
        public static Action<orig_Jump, global::Player> Jump;
        public static Func<orig_Grabability, global::Player, PhysicalObject, global::Player.ObjectGrabability> Grabability;
        public static Action<orig_Stun, global::Player, int> Stun;
    }

    public static class Spear
    {
        public delegate bool orig_HitSomething(global::Spear self, SharedPhysics.CollisionResult result, bool eu);
        public static Func<orig_HitSomething, global::Spear, SharedPhysics.CollisionResult, bool, bool> HitSomething;
    }

    public static class PlayerGraphics
    {
        public delegate void orig_ctor(global::PlayerGraphics self, PhysicalObject ow);
        public delegate void orig_InitiateSprites(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
        public delegate void orig_DrawSprites(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
        public delegate void orig_AddToContainer(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);
        public delegate void orig_ApplyPalette(global::PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
        public static Action<orig_ctor, global::PlayerGraphics, PhysicalObject> ctor;
        public static Action<orig_InitiateSprites, global::PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera> InitiateSprites;
        public static Action<orig_DrawSprites, global::PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, float, Vector2> DrawSprites;
        public static Action<orig_AddToContainer, global::PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, FContainer> AddToContainer;
        public static Action<orig_ApplyPalette, global::PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, RoomPalette> ApplyPalette;
    }
}
