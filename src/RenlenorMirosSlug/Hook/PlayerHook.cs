/*
 * Gives the MirosSlug slugcat its gameplay through hooks on Player and Spear. Each such player
 * gets a MirosPlayer when it is built, and that MirosPlayer is updated after every Player.Update.
 * The hooks also change grabbing, jumping, stuns and spear hits for these players.
 * MirosPlayer.Update makes sparks while running, and once per snap cycle of the matching
 * MirosGraphics it bites the first non-player creature in front. The food it gives depends on how
 * much health the bite removed. The hit window is read from the graphics object and claimed there,
 * so bites follow the drawn beak's timing.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using RWCustom;

namespace renlenor.MirosSlug.Hook
{
    public class PlayerHook
    {
        /// <summary>
        /// Keyed weakly by Player, and being in this table is how the Update, Grabability and Jump
        /// hooks recognise a MirosSlug player.
        /// </summary>
        public static ConditionalWeakTable<Player, MirosPlayer> allPlayers;

        /// <summary>
        /// Has to run before players are built, because entries are added only from the constructor
        /// hook.
        /// </summary>
        public static void OnModInit()
        {
            allPlayers = new();
            On.Player.Update += Player_Update;
            On.Player.ctor += Player_ctor;
            On.Player.Jump += Player_Jump;
            On.Player.Grabability += Player_Grabability;
            On.Player.Stun += Player_Stun;

            On.Spear.HitSomething += Spear_HitSomething;
        }

        private static bool Spear_HitSomething(On.Spear.orig_HitSomething orig, Spear self, SharedPhysics.CollisionResult result, bool eu)
        {
            // Recognised by slugcat name rather than by the table. The spear deals no damage but
            // adds a stun bonus of 20, lodges in the slugcat and reports a hit without calling the
            // original method.
            if(result.obj is Player && (result.obj as Player).slugcatStats.name.value == "MirosSlug")
            {
                (result.obj as Creature).Violence(self.firstChunk, self.firstChunk.vel * self.firstChunk.mass * 2f, result.chunk, result.onAppendagePos, Creature.DamageType.Stab, 0f, 20f);
                self.LodgeInCreature(result, eu);
                return true;
            }
            else
                return orig(self, result, eu);
        }

        private static void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
        {
            orig(self, abstractCreature, world);

            if(self.slugcatStats.name.value == "MirosSlug")
            {
                // Prevents a second Add for the same player, which ConditionalWeakTable rejects
                // with an exception.
                if(!allPlayers.TryGetValue(self, out var player))
                {
                    allPlayers.Add(self, new MirosPlayer(self));
                }
            }
        }

        private static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
        {
            // The original update runs first, so MirosPlayer sees this frame's state.
            orig(self, eu);
            if(allPlayers.TryGetValue(self, out var player))
                player.Update();
        }

        private static Player.ObjectGrabability Player_Grabability(On.Player.orig_Grabability orig, Player self, PhysicalObject obj)
        {
            Player.ObjectGrabability origin = orig(self, obj);
            if(allPlayers.TryGetValue(self, out var player))
            {
                // These players can't grab any object, whatever the original result was.
                origin = Player.ObjectGrabability.CantGrab;
                
            }
            return origin;
        }

        private static void Player_Jump(On.Player.orig_Jump orig, Player self)
        {
            orig(self);
            // Raises the jump boost the original just set by 20%.
            if(allPlayers.TryGetValue(self, out var player))
                self.jumpBoost *= 1.2f;
        }

        private static void Player_Stun(On.Player.orig_Stun orig, Player self, int st)
        {
            // Stuns are dropped entirely for MirosSlug, checked by name.
            if(self.slugcatStats.name.value != "MirosSlug")
                orig(self, st);
        }
    }

    public class MirosPlayer
    {
        System.WeakReference<Player> playerRef;
        /// <summary>
        /// Looked up in Update from PlayerGraphicsHook.allGraphics and kept once found.
        /// </summary>
        MirosGraphics graphics;

        public MirosPlayer(Player player) 
        { 
            playerRef = new System.WeakReference<Player>(player);
        }

        public void Update()
        {
            // Returns once the player has been collected or is dead.
            if(!playerRef.TryGetTarget(out Player player))
                return;
            if(player.dead) 
                return;

            //Feather
            if(player.input[0].AnyDirectionalInput && player.canJump > 0 && player.firstChunk.vel != Vector2.zero &&
                (player.bodyMode == Player.BodyModeIndex.Default || player.bodyMode == Player.BodyModeIndex.Stand))
            {
                // Runs only on the ground, when moving, with directional input and in the default
                // or standing body mode. The spark starts near the lower body chunk and flies at
                // the body's speed, angled away from the motion.
                Vector2 dir = Custom.RNV();
                player.room.AddObject(new Spark(player.bodyChunks[1].pos + dir * 5, (dir - player.firstChunk.vel ).normalized * player.firstChunk.vel.magnitude, Color.white, null, 6, 12));
            }

            // After the first successful lookup the cached graphics are used without checking the
            // graphics module again.
            if(graphics != null || (player.graphicsModule != null && PlayerGraphicsHook.allGraphics.TryGetValue(player.graphicsModule as PlayerGraphics, out graphics)))
            {
                if(graphics.IsHitAvailable && player.room != null)
                {
                    var HitCheckStartPos = player.mainBodyChunk.pos;
                    // The bite point is 25 units ahead of the main body chunk in the facing
                    // direction.
                    HitCheckStartPos.x += player.flipDirection * 25;
                    bool hasHit = false;

                    // Creatures are checked in room order, and only the first one with a chunk in
                    // reach is bitten.
                    foreach (var creature in player.room.abstractRoom.creatures)
                    {
                        if(hasHit)
                            break;

                        if(creature.realizedCreature != null)
                        {
                            var realCreature = creature.realizedCreature;
                            if (realCreature is Player)//对其他玩家无效
                                continue;
                            foreach (var bodyChunk in realCreature.bodyChunks)
                            {
                                // A chunk counts if it lies within 25 of the bite point or of a
                                // point 10 units to the right of that chunk.
                                if (Custom.DistLess(HitCheckStartPos, bodyChunk.pos,25) || Custom.DistLess(HitCheckStartPos, bodyChunk.pos + new Vector2(10,0),25))
                                {
                                    player.room.PlaySound(SoundID.Miros_Beak_Snap_Hit_Slugcat, player.mainBodyChunk.pos);
                                    // Creatures without a HealthState read as health 1 before and
                                    // after, so their drop reads as 0.
                                    var preHealth = (realCreature.State as HealthState)?.health ?? 1f;
                                    // Lizards are always struck on body chunk 1, other creatures
                                    // on the chunk that was found.
                                    if(realCreature is Lizard)
                                        realCreature.Violence(player.mainBodyChunk, new Vector2(player.flipDirection * 10, Random.Range(-3, 3)), realCreature.bodyChunks[1], null, Creature.DamageType.Bite, 1f, 0f);
                                    else
                                        realCreature.Violence(player.mainBodyChunk, new Vector2(player.flipDirection * 10, Random.Range(-3, 3)), bodyChunk, null, Creature.DamageType.Bite, 1f, 0f);
                                    
                                    // Examples: preHealth 1 falling to 0.7 (drop under 0.5) gives
                                    // a quarter; preHealth 0.8 with a drop of 0.6 gives two
                                    // quarters; preHealth 1 with a drop of 1 or more gives a full
                                    // pip. A creature that is dead after the bite gives nothing
                                    // here.
                                    if(!realCreature.dead)
                                    {
                                        //1/4 食物
                                        if(preHealth < 0.5f ||  preHealth - ((realCreature.State as HealthState)?.health ?? 1f) < 0.5f)
                                        {
                                            player.AddQuarterFood();
                                        }
                                        else if(preHealth < 1f || preHealth - ((realCreature.State as HealthState)?.health ?? 1f) <1f)
                                        {
                                            player.AddQuarterFood();
                                            player.AddQuarterFood();
                                        }
                                        else
                                        {
                                            player.AddFood(1);
                                        }
                                        player.room.AddObject(new  Spark(HitCheckStartPos, Custom.RNV() * 15, Color.white, null, 8, 48));
                                    }
                                    hasHit = true;
                                    break;
                                }
                            }
                        }
                    }

                    // This sound plays whether or not a creature was bitten: the hit-other sound
                    // if the bite point is in a solid tile, the miss sound otherwise.
                    if(player.room.GetTile(HitCheckStartPos).Solid)
                        player.room.PlaySound(SoundID.Miros_Beak_Snap_Hit_Other, player.mainBodyChunk.pos, 0.9f, 0);
                    else
                        player.room.PlaySound(SoundID.Miros_Beak_Snap_Miss, player.mainBodyChunk.pos, 0.9f, 0);

                    // Claims the window, so no further bite happens until the timer wraps.
                    graphics.IsHitAvailable = false;
                }
            }
        }
    }
}
