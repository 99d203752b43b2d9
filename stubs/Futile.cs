// Stand-in for Futile, Rain World's renderer: it keeps what is set on sprites and which atlas elements are loaded.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class Futile { public static FAtlasManager atlasManager = new(); }

public class FAtlasManager
{
    readonly HashSet<string> elementNames = new() { "Circle20", "LizardScaleA3", "Futile_White" };

    public void LoadAtlas(string atlasPath)
    {
        foreach (var frame in ((JObject)JObject.Parse(File.ReadAllText(atlasPath + ".txt"))["frames"]).Properties())
            elementNames.Add(Path.ChangeExtension(frame.Name, null));
    }

    public FAtlasElement GetElementWithName(string elementName) => elementNames.Contains(elementName) ? new FAtlasElement { name = elementName } : throw new KeyNotFoundException(elementName);
}

public class FAtlasElement { public string name; }

public class FNode
{
    public float x, y, rotation, scaleX = 1f, scaleY = 1f;
    public FContainer container;
    public float scale { set { scaleX = value; scaleY = value; } }
    public void SetPosition(Vector2 position) { x = position.x; y = position.y; }
    public Vector2 GetPosition() => new(x, y);
    public void RemoveFromContainer() => container = null;
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public Color color = Color.white;
    public float anchorX = 0.5f, anchorY = 0.5f;
    public FSprite(string elementName, bool quadType) => element = Futile.atlasManager.GetElementWithName(elementName);
}

/// <summary>
/// Futile's AddChild also puts the node in the container's child list and takes it out of any
/// earlier container. This stub only records the container on the node.
/// </summary>
public class FContainer : FNode { public void AddChild(FNode node) => node.container = this; }
