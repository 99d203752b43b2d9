/*
 * Checks the mod end to end through Host and the stubs. Each test builds its own Room and
 * RoomCamera, adds players, lizards or spears, and drives game methods. It then asserts on the
 * state, sounds, sparks and sprites that the hooks leave behind. A player named White serves as
 * the unchanged reference.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace renlenor.MirosSlug.Tests
{
    public class MirosSlugTests
    {
        // every OnModsInit registers the hooks again: the plugin is loaded once in the process
        static MirosSlugTests() => Host.Load(AppContext.BaseDirectory + "../../../../../mod");

        readonly Room room = new();
        readonly RoomCamera rCam = new();

        Player AddPlayer(string slugcat = "MirosSlug") => Host.AddPlayer(room, slugcat, new Vector2(100f, 100f));

        [Fact]
        public void LoadingReadsTheAtlas() => Assert.Equal("MirosSlug_Beak", new FSprite("MirosSlug_Beak", true).element.name);

        [Fact]
        public void OtherSlugcatsAreLeftAsTheGameMadeThem()
        {
            var white = AddPlayer("White");
            var sLeaser = Host.Dress(white, rCam);
            // The stun of 10 comes from the base Stun's maximum. The spear's blow of 1 kills White
            // because a PlayerState is not a HealthState. The 12 sprites are only the game's own.
            white.Stun(10);
            new Spear().HitSomething(new SharedPhysics.CollisionResult { obj = white }, false);
            Assert.Equal(Player.ObjectGrabability.OneHand, white.Grabability(white));
            Assert.Equal(10, white.stun);
            Assert.True(white.dead);
            Assert.Equal(12, sLeaser.sprites.Length);
        }

        [Fact]
        public void MirosSlugJumpsHigher()
        {
            var mirosSlug = AddPlayer();
            var white = AddPlayer("White");
            mirosSlug.Jump();
            white.Jump();
            // The game's boost of 8 times 1.2 gives 9.6, compared to four decimal places.
            Assert.Equal(white.jumpBoost * 1.2f, mirosSlug.jumpBoost, 4);
        }

        [Fact]
        public void MirosSlugCannotGrab() => Assert.Equal(Player.ObjectGrabability.CantGrab, AddPlayer().Grabability(new Spear()));

        [Fact]
        public void MirosSlugIsNotStunned()
        {
            var mirosSlug = AddPlayer();
            mirosSlug.Stun(10);
            Assert.Equal(0, mirosSlug.stun);
        }

        [Fact]
        public void SpearsLodgeInMirosSlugWithoutWounding()
        {
            var mirosSlug = AddPlayer();
            var spear = new Spear();
            // Unhooked, HitSomething calls Violence with damage 1, which kills a player, as the
            // White test shows. So staying alive while stuckInObject is still set means the
            // lodging is kept but the wound is not.
            spear.HitSomething(new SharedPhysics.CollisionResult { obj = mirosSlug }, false);
            Assert.False(mirosSlug.dead);
            Assert.Same(mirosSlug, spear.stuckInObject);
        }

        [Fact]
        public void RunningOnTheGroundThrowsSparks()
        {
            var mirosSlug = AddPlayer();
            mirosSlug.Update(false);
            Assert.Empty(room.updateList);
            mirosSlug.input[0].x = 1;
            mirosSlug.canJump = 5;
            // Directional input, a nonzero canJump and horizontal speed together stand for running
            // on the ground; the first Update, without them, must add nothing.
            mirosSlug.firstChunk.vel = new Vector2(4f, 0f);
            mirosSlug.Update(false);
            Assert.Single(room.updateList.OfType<Spark>());
        }

        // a beak cycle is 15 to 18 frames, its snap on the 12th or 13th: 20 frames hold one snap
        void RunOneSnap(Player mirosSlug) => Host.Run(mirosSlug, Host.Dress(mirosSlug, rCam), rCam, 20);

        [Fact]
        public void BeakSparesPlayersBitesOnceAKillAndHitsSolidTiles()
        {
            var white = Host.AddPlayer(room, "White", new Vector2(125f, 100f));
            // A plain CreatureState puts the lizard on the no-health path of Violence, where a
            // blow of 1 or more kills outright.
            Host.AddLizard(room, new Vector2(125f, 100f)).abstractCreature.state = new CreatureState();
            // GetTile floors each coordinate divided by 20, so tile (6, 5) covers x 120 to 140 and
            // y 100 to 120, which holds White and the lizard at (125, 100).
            room.solidTiles.Add((6, 5));
            RunOneSnap(AddPlayer());
            Assert.Equal(new[] { SoundID.Miros_Beak_Snap_Hit_Slugcat, SoundID.Miros_Beak_Snap_Hit_Other }, room.playedSounds);
            Assert.False(white.dead);
        }

        // food: a quarter pip, half a pip, a whole pip
        [Theory]
        [InlineData(4f, 1f, 1)]
        [InlineData(1.5f, 1f, 2)]
        [InlineData(1f, 3f, 4)]
        public void BeakBitesACreatureInReachOnceACycle(float damageResistance, float health, int quarters)
        {
            var lizard = Host.AddLizard(room, new Vector2(125f, 100f));
            lizard.damageResistance = damageResistance;
            ((HealthState)lizard.State).health = health;
            var mirosSlug = AddPlayer();
            RunOneSnap(mirosSlug);
            Assert.Equal(new[] { SoundID.Miros_Beak_Snap_Hit_Slugcat, SoundID.Miros_Beak_Snap_Miss }, room.playedSounds);
            // Health 1 with resistance 4 drops to 0.75 for one quarter. Resistance 1.5 drops it to
            // about 0.333 for two quarters. Health 3 with resistance 1 drops to 2 for four
            // quarters, which AddQuarterFood rolls into one pip, hence foodInStomach times 4 plus
            // quarterFoodPoints.
            Assert.Equal(health - 1f / damageResistance, ((HealthState)lizard.State).health);
            Assert.Single(room.updateList.OfType<Spark>());
            Assert.Equal(quarters, mirosSlug.playerState.foodInStomach * 4 + mirosSlug.playerState.quarterFoodPoints);
        }

        [Fact]
        public void MirosLookOpensAndClosesTheBeak()
        {
            var mirosSlug = AddPlayer();
            var sLeaser = Host.Dress(mirosSlug, rCam);
            // The game's 12 sprites plus 11 added by the mod; ReturnFContainer hands back the same
            // cached Midground container each time.
            Assert.Equal(23, sLeaser.sprites.Length);
            Assert.All(sLeaser.sprites.Skip(12), sprite => Assert.Same(rCam.ReturnFContainer("Midground"), sprite.container));
            Assert.Equal(new Color(1f, 0x33 / 255f, 0x19 / 255f), sLeaser.sprites[12].color);
            Assert.All(sLeaser.sprites.Skip(13).Take(2), sprite => Assert.Equal("MirosSlug_Beak", sprite.element.name));
            Host.Run(mirosSlug, sLeaser, rCam, 2);
            Assert.Equal(0f, sLeaser.sprites[9].scaleX);
            Assert.True(sLeaser.sprites[14].rotation > 0f);
            Assert.Equal(-sLeaser.sprites[14].rotation, sLeaser.sprites[13].rotation);
            // Twelve frames in all reach the snap frame, where both beak halves are back at
            // rotation 0.
            Host.Run(mirosSlug, sLeaser, rCam, 10);
            Assert.Equal(0f, sLeaser.sprites[13].rotation);
            Assert.Equal(0f, sLeaser.sprites[14].rotation);
        }
    }
}
