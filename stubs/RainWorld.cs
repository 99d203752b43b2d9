// Stand-in for Rain World's game code: only what the mod touches, no physics, AI or rendering. Hooked methods run through their On.* hooks.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RainWorld { public void OnModsInit() => Hooks.Run<On.RainWorld.orig_OnModsInit>(On.RainWorld.OnModsInit, self => { })(this); }

public class World { }

public enum SoundID { Miros_Beak_Snap_Hit_Slugcat, Miros_Beak_Snap_Hit_Other, Miros_Beak_Snap_Miss }

public class Room
{
    public AbstractRoom abstractRoom = new();
    public List<object> updateList = new();
    public List<SoundID> playedSounds = new();
    public HashSet<(int x, int y)> solidTiles = new();

    public void AddObject(object obj) => updateList.Add(obj);
    /// <summary>
    /// Only records the ID; the game plays the sound at pos with the given volume and pitch.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos, float vol = 1f, float pitch = 1f) => playedSounds.Add(soundId);
    public Tile GetTile(Vector2 pos) => new() { Solid = solidTiles.Contains(((int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f))) };

    public class Tile { public bool Solid; }
}

public class AbstractRoom { public List<AbstractCreature> creatures = new(); }

public class CreatureState { }

public class HealthState : CreatureState { public float health = 1f; }

public class PlayerState : CreatureState
{
    public SlugcatStats.Name slugcatCharacter;
    public int foodInStomach, quarterFoodPoints;
}

public class AbstractCreature
{
    public CreatureState state;
    public Creature realizedCreature;
}

public class SlugcatStats
{
    public Name name;

    public class Name
    {
        public string value;
        public Name(string value) => this.value = value;
    }
}

public class BodyChunk
{
    public Vector2 pos, lastLastPos, vel;
    public float mass = 0.5f;
}

public static class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
        public BodyChunk chunk;
        public object onAppendagePos;
    }
}

public class PhysicalObject
{
    public BodyChunk[] bodyChunks;
    public Room room;
    public PlayerGraphics graphicsModule;
    public BodyChunk firstChunk => bodyChunks[0];

    public PhysicalObject(int chunks)
    {
        bodyChunks = new BodyChunk[chunks];
        for (int i = 0; i < chunks; i++)
            bodyChunks[i] = new BodyChunk();
    }
}

public class Spark { public Spark(Vector2 pos, Vector2 vel, Color color, object lizard, int standardLifeTime, int exceptionalLifeTime) { } }

public class Creature : PhysicalObject
{
    public enum DamageType { Stab, Bite }

    public AbstractCreature abstractCreature;
    public bool dead;
    public int stun;
    public float damageResistance = 1f;
    public CreatureState State => abstractCreature.state;
    public BodyChunk mainBodyChunk => bodyChunks[0];

    public Creature(AbstractCreature abstractCreature, World world, int chunks) : base(chunks)
    {
        this.abstractCreature = abstractCreature;
        abstractCreature.realizedCreature = this;
    }

    // a creature with no health (a player) dies of a blow of 1 or more
    public void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, object hitAppendage, DamageType type, float damage, float stunBonus)
    {
        if (State is HealthState healthState)
            dead |= (healthState.health -= damage / damageResistance) <= 0f;
        else
            dead |= damage >= 1f;
        Stun((int)stunBonus);
    }

    public virtual void Stun(int st) => stun = Math.Max(stun, st);
}

public class Lizard : Creature { public Lizard(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 3) { } }

public class Player : Creature
{
    public enum ObjectGrabability { CantGrab, OneHand }
    public enum BodyModeIndex { Default, Stand }

    public struct InputPackage
    {
        public int x, y;
        public bool AnyDirectionalInput => x != 0 || y != 0;
    }

    public SlugcatStats slugcatStats;
    public InputPackage[] input = new InputPackage[10];
    public int canJump, flipDirection = 1, lastFlipDirection = 1;
    public BodyModeIndex bodyMode;
    public float jumpBoost;
    public PlayerState playerState => (PlayerState)State;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 2) =>
        Hooks.Run<On.Player.orig_ctor>(On.Player.ctor, (self, creature, w) => self.slugcatStats = new SlugcatStats { name = ((PlayerState)creature.state).slugcatCharacter })(this, abstractCreature, world);

    /// <summary>
    /// Does nothing unless hooked, whereas the game's Update moves, animates and controls the
    /// player.
    /// </summary>
    public void Update(bool eu) => Hooks.Run<On.Player.orig_Update>(On.Player.Update, (self, e) => { })(this, eu);
    /// <summary>
    /// The boost is fixed at 8 here; the game's Jump chooses boost and velocities by body mode and
    /// animation.
    /// </summary>
    public void Jump() => Hooks.Run<On.Player.orig_Jump>(On.Player.Jump, self => self.jumpBoost = 8f)(this);
    /// <summary>
    /// Always OneHand here, whatever obj is; the game answers by the object's kind and has more
    /// grab levels than these two.
    /// </summary>
    public ObjectGrabability Grabability(PhysicalObject obj) => Hooks.Run<On.Player.orig_Grabability>(On.Player.Grabability, (self, o) => ObjectGrabability.OneHand)(this, obj);
    public override void Stun(int st) => Hooks.Run<On.Player.orig_Stun>(On.Player.Stun, (self, s) => base.Stun(s))(this, st);

    // four quarters make a whole pip
    public void AddQuarterFood()
    {
        if (++playerState.quarterFoodPoints == 4)
        {
            playerState.quarterFoodPoints = 0;
            AddFood(1);
        }
    }

    public void AddFood(int add) => playerState.foodInStomach += add;
}

public class Spear : PhysicalObject
{
    public PhysicalObject stuckInObject;

    public Spear() : base(1) { }

    public bool HitSomething(SharedPhysics.CollisionResult result, bool eu) => Hooks.Run<On.Spear.orig_HitSomething>(On.Spear.HitSomething, (self, r, e) =>
    {
        if (r.obj is not Creature creature)
            return false;
        creature.Violence(self.firstChunk, null, r.chunk, r.onAppendagePos, Creature.DamageType.Stab, 1f, 0f);
        self.LodgeInCreature(r, e);
        return true;
    })(this, result, eu);

    public void LodgeInCreature(SharedPhysics.CollisionResult result, bool eu) => stuckInObject = result.obj;
}

public struct RoomPalette { }

public class RoomCamera
{
    readonly Dictionary<string, FContainer> containers = new();

    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out var container) ? container : containers[layerName] = new FContainer();

    public class SpriteLeaser { public FSprite[] sprites; }
}

public class PlayerGraphics
{
    public struct PlayerSpineData { public Vector2 outerPos, perp; }

    public Player player;

    public PlayerGraphics(PhysicalObject ow) => Hooks.Run<On.PlayerGraphics.orig_ctor>(On.PlayerGraphics.ctor, (self, o) => self.player = (Player)o)(this, ow);

    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => Hooks.Run<On.PlayerGraphics.orig_InitiateSprites>(On.PlayerGraphics.InitiateSprites, (self, s, c) =>
    {
        // The game gives these 12 sprites distinct elements; here all of them are Futile_White.
        s.sprites = new FSprite[12];
        for (int i = 0; i < s.sprites.Length; i++)
            s.sprites[i] = new FSprite("Futile_White", true);
        self.AddToContainer(s, c, null);
    })(this, sLeaser, rCam);

    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => Hooks.Run<On.PlayerGraphics.orig_DrawSprites>(On.PlayerGraphics.DrawSprites, (self, s, c, t, cam) =>
    {
        for (int i = 0; i < 12; i++)
            s.sprites[i].SetPosition(self.player.bodyChunks[i == 3 || i == 9 ? 0 : 1].pos - cam);
    })(this, sLeaser, rCam, timeStacker, camPos);

    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer) => Hooks.Run<On.PlayerGraphics.orig_AddToContainer>(On.PlayerGraphics.AddToContainer, (self, s, c, container) =>
    {
        foreach (var sprite in s.sprites)
            (container ?? c.ReturnFContainer("Midground")).AddChild(sprite);
    })(this, sLeaser, rCam, newContainer);

    /// <summary>
    /// All sprites go white here, while the game colours them from the palette and the slugcat's
    /// colour.
    /// </summary>
    public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) => Hooks.Run<On.PlayerGraphics.orig_ApplyPalette>(On.PlayerGraphics.ApplyPalette, (self, s, c, p) =>
    {
        foreach (var sprite in s.sprites)
            sprite.color = Color.white;
    })(this, sLeaser, rCam, palette);

    public PlayerSpineData SpinePosition(float s, float timeStacker)
    {
        var dir = (player.bodyChunks[1].pos - player.bodyChunks[0].pos).normalized;
        return new PlayerSpineData { outerPos = player.bodyChunks[1].pos + dir * (s * 20f), perp = Vector2.Perpendicular(dir) };
    }
}

namespace RWCustom
{
    public static class Custom
    {
        public static Vector2 RNV()
        {
            var angle = UnityEngine.Random.Range(0f, 2f * (float)Math.PI);
            return new((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static float VecToDeg(Vector2 v) => (float)(Math.Atan2(v.x, v.y) * 180.0 / Math.PI);
        public static Vector2 DirVec(Vector2 a, Vector2 b) => (b - a).normalized;
        public static float Dist(Vector2 a, Vector2 b) => (b - a).magnitude;
        public static bool DistLess(Vector2 a, Vector2 b, float dist) => Dist(a, b) < dist;
        public static float LerpMap(float val, float fromA, float fromB, float toA, float toB) => Mathf.Lerp(toA, toB, Mathf.InverseLerp(fromA, fromB, val));
    }
}
