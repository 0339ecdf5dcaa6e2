using System.ComponentModel;
using System.Drawing.Design;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Defines an object that belongs within a scene. 
    /// </summary>
    public interface ISceneObject
    {
        /// <summary>
        /// Gets or sets the Name of the scene object. 
        /// This name must be unique within the scene.
        /// </summary>
        [Category("Properties"),
        Description("A user defined name.")]
        string Name { get; set; }

        /// <summary>
        /// Gets the content item associated with this scene object.
        /// </summary>
        [Browsable(false)]
        ContentItem ContentItem { get; }

        /// <summary>
        /// Gets the type of the scene object.
        /// </summary>
        /// <returns></returns>
        SceneObjectType GetSceneObjectType();
    }
}
