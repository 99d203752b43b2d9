// The example host: does BepInEx's and Rain World's part to load the mod, then runs a slugcat beside a lizard.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;

/// <summary>
/// Drives the mod outside the game: call Load once, build a Room with AddPlayer and AddLizard, give
/// a player sprites with Dress, then step it with Run.
/// </summary>
public static class Host
{
    public static void Load(string modFolder)
    {
        // Every type in the mod's assembly that is marked BepInPlugin is created, even through a
        // non-public constructor, as BepInEx would do before the game starts.
        foreach (var plugin in typeof(renlenor.MirosSlug.MirosSlugMod).Assembly.GetTypes().Where(type => type.IsDefined(typeof(BepInPlugin), false)))
            Activator.CreateInstance(plugin, true);
        // Set before OnModsInit so that relative paths resolve inside the mod folder, such as the
        // slugbase folder that PlayerColor.GetColor reads.
        Directory.SetCurrentDirectory(modFolder);
        new RainWorld().OnModsInit();
    }

    static T Place<T>(Room room, T creature, Vector2 pos) where T : Creature
    {
        creature.room = room;
        room.abstractRoom.creatures.Add(creature.abstractCreature);
        // Chunks hang 17 units apart below pos. A player at (100, 100) gets chunks at y 100 and
        // 83, and a lizard at (125, 100) gets them at 100, 83 and 66.
        for (int i = 0; i < creature.bodyChunks.Length; i++)
            creature.bodyChunks[i].pos = pos - new Vector2(0f, 17f * i);
        return creature;
    }

    public static Player AddPlayer(Room room, string slugcat, Vector2 pos) =>
        Place(room, new Player(new AbstractCreature { state = new PlayerState { slugcatCharacter = new SlugcatStats.Name(slugcat) } }, null), pos);

    public static Lizard AddLizard(Room room, Vector2 pos) => Place(room, new Lizard(new AbstractCreature { state = new HealthState() }, null), pos);

    public static RoomCamera.SpriteLeaser Dress(Player player, RoomCamera rCam)
    {
        var graphics = new PlayerGraphics(player);
        var sLeaser = new RoomCamera.SpriteLeaser();
        // Set before InitiateSprites because Run reaches the graphics through
        // player.graphicsModule. ApplyPalette must come after InitiateSprites, since
        // InitiateSprites is what fills sLeaser.sprites.
        player.graphicsModule = graphics;
        graphics.InitiateSprites(sLeaser, rCam);
        graphics.ApplyPalette(sLeaser, rCam, default);
        return sLeaser;
    }

    public static void Run(Player player, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            player.Update(false);
            player.graphicsModule.DrawSprites(sLeaser, rCam, 1f, Vector2.zero);
        }
    }

    static void Main(string[] args)
    {
        Load(args[0]);
        var room = new Room();
        var rCam = new RoomCamera();
        var player = AddPlayer(room, args.Length > 1 ? args[1] : "MirosSlug", new Vector2(100f, 100f));
        var lizard = AddLizard(room, new Vector2(125f, 100f));
        // Violence divides damage by this, so a blow of 1 takes only 0.25 from the lizard's health
        // of 1.
        lizard.damageResistance = 4f;
        var sLeaser = Dress(player, rCam);
        player.Jump();
        // At Rain World's 40 frames a second, 120 frames is three seconds after the jump.
        Run(player, sLeaser, rCam, 120);
        Console.WriteLine($"""
            sprites: {sLeaser.sprites.Length}, eye: {(sLeaser.sprites.Length > 12 ? sLeaser.sprites[12].color : "none")}
            jump boost: {player.jumpBoost}
            grabability of the lizard: {player.Grabability(lizard)}
            lizard health: {((HealthState)lizard.State).health}, dead: {lizard.dead}
            food: {player.playerState.foodInStomach} pips and {player.playerState.quarterFoodPoints} quarters
            sounds: {string.Join(", ", room.playedSounds.GroupBy(sound => sound).Select(sounds => $"{sounds.Key} x{sounds.Count()}"))}
            sparks: {room.updateList.OfType<Spark>().Count()}
            """);
    }
}
