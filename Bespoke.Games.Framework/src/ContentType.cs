/*
 * Kinds of content item; Terrain selects the height-map choices offered in editors.
 */
namespace Bespoke.Games.Framework
{
    public enum ContentType
    {
        Texture,

        Model,

        Effect,

        Font,        

        Terrain,

        Gestures,

        SkinnedModel
    }
}
