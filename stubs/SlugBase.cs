// Stand-in for SlugBase: a custom colour of the SlugBase character (slugbase/*.json in the mod folder) that the player plays.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SlugBase.DataTypes
{
    public class PlayerColor
    {
        public string Name;

        public PlayerColor(string name) => Name = name;

        public Color? GetColor(PlayerGraphics pg)
        {
            var story = (string)Directory.GetFiles("slugbase", "*.json").Select(file => JObject.Parse(File.ReadAllText(file)))
                .FirstOrDefault(character => (string)character["id"] == pg.player.slugcatStats.name.value)?.SelectToken($"features.custom_colors[?(@.name == '{Name}')].story");
            if (story == null)
                return null;
            var rgb = System.Convert.ToInt32(story.TrimStart('#'), 16);
            return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
        }
    }
}
