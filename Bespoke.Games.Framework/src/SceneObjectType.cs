/*
 * Lists the kinds of object that ISceneObject.GetSceneObjectType can report, so code can branch on
 * an object's kind without type checks.
 */
using System;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Defines a game scene object.
    /// </summary>
    public enum SceneObjectType
    {
        /// <summary>
        /// None is listed first, so it is zero and is what an unset SceneObjectType holds by
        /// default.
        /// </summary>
        None,

        /// <summary>
        /// A scene
        /// </summary>
        Scene,

        /// <summary>
        /// An actor
        /// </summary>
        Actor,

        /// <summary>
        /// A dynamic actor
        /// </summary>
        DynamicActor,

        /// <summary>
        /// An animated actor
        /// </summary>
        AnimatedActor,

        /// <summary>
        /// A sprite
        /// </summary>
        Sprite,

        /// <summary>
        /// A terrain
        /// </summary>
        Terrain,

        /// <summary>
        /// A Sky Box
        /// </summary>
        SkyBox,

        /// <summary>
        /// A 2D String
        /// </summary>
        String2D
    }
}
