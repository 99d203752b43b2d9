using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace renlenor.MirosSlug.Tests
{
    public class MirosSlugTests
    {
        // every OnModsInit registers the hooks again: the plugin is loaded once in the process
        static MirosSlugTests() => Host.Load(Path.Combine(AppContext.BaseDirectory, "../../../../../mod"));

        readonly Room room = new();

        [Fact]
        public void MirosSlugJumpsHigher()
        {
            var mirosSlug = Host.AddPlayer(room, "MirosSlug", new Vector2(100f, 100f));
            var white = Host.AddPlayer(room, "White", new Vector2(100f, 100f));
            mirosSlug.Jump();
            white.Jump();
            Assert.Equal(white.jumpBoost * 1.2f, mirosSlug.jumpBoost, 4);
        }
    }
}
