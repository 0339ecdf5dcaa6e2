using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Defines a base camera used to view a scene.
    /// </summary>
    public interface ICamera
    {
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        Vector3 Position { get;  set;  }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation.</value>
        Vector3 Orientation { get;  set;  }

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        /// <value>The direction.</value>
        Vector3 Direction { get;  set;  }
    
        /// <summary>
        /// Gets or sets the aspect ratio.
        /// </summary>
        /// <value>The aspect ratio.</value>
        float AspectRatio { get;  set;  }

        /// <summary>
        /// Gets or sets the field of view.
        /// </summary>
        /// <value>The field of view.</value>
        float FieldOfView { get;  set;  }

        /// <summary>
        /// Gets or sets the near plane distance.
        /// </summary>
        /// <value>The near plane distance.</value>
        float NearPlaneDistance { get;  set;  }

        /// <summary>
        /// Gets or sets the far plane distance.
        /// </summary>
        /// <value>The far plane distance.</value>
        float FarPlaneDistance { get;  set;  }

        /// <summary>
        /// Gets or sets the look at offset.
        /// </summary>
        /// <value>The look at offset.</value>
        Vector3 LookAtOffset { get;  set;  }

        /// <summary>
        /// Gets or sets the pixels per inch.
        /// </summary>
        /// <value>The pixels per inch.</value>       
        int PixelsPerInch { get;  set;  }

        /// <summary>
        /// Gets the view matrix.
        /// </summary>
        /// <value>The view matrix.</value>
        Matrix ViewMatrix { get;  }

        /// <summary>
        /// Gets the projection matrix.
        /// </summary>
        /// <value>The projection matrix.</value>
        Matrix ProjectionMatrix { get;  }
        
        /// <summary>
        /// Updates the camera's projection matrix.
        /// </summary>
        void UpdateProjectionMatrix();
    }     
}
