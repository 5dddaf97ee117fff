using System;
using UnityEngine;

// where each sprite of an atlas texture sits, in pixels from the texture's top-left corner
public class MUIAtlasData : ScriptableObject
{
    [Serializable]
    public class SpriteRect
    {
        public string name;
        public Rect rect;
    }

    public SpriteRect[] sprites = new SpriteRect[0];

    public Rect GetTexCoord(string spriteName)
    {
        foreach (SpriteRect sprite in sprites)
        {
            if (sprite.name == spriteName)
            {
                return sprite.rect;
            }
        }
        GeneratedPlugin.DebugLogError("no sprite " + spriteName + " in atlas " + name);
        return new Rect(0, 0, 0, 0);
    }
}
