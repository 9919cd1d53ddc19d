// Stand-in for the 2D Toolkit sprites: sprites that keep their collection, sprite id, colour, scale and size,
// sprites built from a texture, and sprite collections. There is no art: a collection learns the names it is set to.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One sprite of a collection: its name and its size in local units.</summary>
public class tk2dSpriteDefinition
{
    public string name = "";
    internal Vector2 size = Vector2.one;
}

/// <summary>A sprite collection. The art is not in the project, so a sprite name it is set to is added on demand
/// (a blank sprite of one unit); a lookup of a name it has never been set to answers 0, as for a missing name.</summary>
public class tk2dSpriteCollectionData : Object
{
    internal List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

    public int GetSpriteIdByName(string name)
    {
        return Mathf.Max(0, spriteDefinitions.FindIndex(d => d.name == name));
    }

    internal int Add(string name, Vector2 size)
    {
        int id = spriteDefinitions.FindIndex(d => d.name == name);
        if (id < 0)
        {
            spriteDefinitions.Add(new tk2dSpriteDefinition { name = name, size = size });
            id = spriteDefinitions.Count - 1;
        }
        return id;
    }

    internal tk2dSpriteDefinition Get(int id)
    {
        return id >= 0 && id < spriteDefinitions.Count ? spriteDefinitions[id] : new tk2dSpriteDefinition();
    }
}

public class tk2dSpriteCollectionSize
{
    public float pixelsPerMeter = 100f;
}

/// <summary>A sprite: its collection and sprite id, colour and scale. Its size sets the Renderer's size, if it has one.</summary>
public class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

    public Anchor anchor = Anchor.MiddleCenter;
    tk2dSpriteCollectionData collection;
    int id;
    Color tint = Color.white;
    Vector3 spriteScale = Vector3.one;

    tk2dSpriteCollectionData Collection
    {
        get { return collection ?? (collection = new tk2dSpriteCollectionData { name = name }); }
    }

    public Color color
    {
        get { return tint; }
        set { tint = value; }
    }

    public Vector3 scale
    {
        get { return spriteScale; }
        set
        {
            spriteScale = value;
            Build();
        }
    }

    /// <summary>The current sprite (its name is what the sprite shows).</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return Collection.Get(id); }
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return CurrentSprite;
    }

    public void SetSprite(string spriteName)
    {
        SetSprite(Collection, spriteName);
    }

    public void SetSprite(int newSpriteId)
    {
        SetSprite(Collection, newSpriteId);
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        SetSprite(newCollection, newCollection.Add(spriteName, Vector2.one));
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        id = newSpriteId;
        Build();
    }

    public int GetSpriteIdByName(string spriteName)
    {
        return Collection.GetSpriteIdByName(spriteName);
    }

    /// <summary>The drawn size in local units before scale.</summary>
    protected virtual Vector2 Size
    {
        get { return CurrentSprite.size; }
    }

    /// <summary>The local box around the sprite: its size times scale, placed by the anchor.</summary>
    public Bounds GetBounds()
    {
        Vector2 s = Size;
        Vector3 size = new Vector3(Mathf.Abs(s.x * spriteScale.x), Mathf.Abs(s.y * spriteScale.y), 0f);
        int column = (int)anchor % 3;
        int row = (int)anchor / 3;
        return new Bounds(new Vector3((1 - column) * size.x / 2f, (1 - row) * size.y / 2f, 0f), size);
    }

    public Bounds GetUntrimmedBounds()
    {
        return GetBounds();
    }

    public void Build()
    {
        foreach (Renderer r in gameObject.GetComponents<Renderer>())
        {
            r.localSize = GetBounds().size;
        }
    }

    public void ForceBuild()
    {
        Build();
    }

    void Awake()
    {
        Build();
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>A sprite stretched to the given dimensions (in local units).</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
    Vector2 size = new Vector2(50f, 50f);

    public Vector2 dimensions
    {
        get { return size; }
        set
        {
            size = value;
            Build();
        }
    }

    protected override Vector2 Size
    {
        get { return size; }
    }
}

/// <summary>A sprite tiled over the given dimensions (in local units).</summary>
public class tk2dTiledSprite : tk2dSlicedSprite
{
}

/// <summary>A sprite showing only ClipRect, a part of it given in 0..1 of its size.</summary>
public class tk2dClippedSprite : tk2dBaseSprite
{
    Rect clip = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return clip; }
        set
        {
            clip = value;
            Build();
        }
    }

    protected override Vector2 Size
    {
        get { return new Vector2(base.Size.x * clip.width, base.Size.y * clip.height); }
    }
}

/// <summary>Builds a tk2dSprite on its object from a texture: one sprite named after the texture, its pixels over
/// pixelsPerMeter in size.</summary>
public class tk2dSpriteFromTexture : MonoBehaviour
{
    public Texture texture;
    public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
    public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();

    public void ForceBuild()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>() ?? gameObject.AddComponent<tk2dSprite>();
        tk2dSpriteCollectionData data = new tk2dSpriteCollectionData { name = texture != null ? texture.name : "" };
        Vector2 size = texture != null ? new Vector2(texture.width, texture.height) / spriteCollectionSize.pixelsPerMeter : Vector2.zero;
        sprite.anchor = anchor;
        sprite.SetSprite(data, data.Add(data.name, size));
    }

    /// <summary>Drops the texture: the sprite shows nothing.</summary>
    public void Clear()
    {
        texture = null;
        ForceBuild();
    }

    void Awake()
    {
        if (texture != null)
        {
            ForceBuild();
        }
    }
}
