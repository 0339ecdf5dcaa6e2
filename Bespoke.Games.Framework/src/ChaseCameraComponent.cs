/*
 * The spring defaults of the chase cameras, which the stereoscopic chase camera starts from: how
 * stiff the spring pulling the camera to its desired position is, how strongly it is damped against
 * the camera's velocity, and the mass of the camera on it.
 */
namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Defaults of the chase cameras.
    /// </summary>
    public static class ChaseCameraComponent
    {
        #region Defaults

        /// <summary>
        /// Default stiffness of the spring pulling the camera to its desired position.
        /// </summary>
        public static readonly float DefaultSpringStiffness = 1800.0f;

        /// <summary>
        /// Default damping of the spring, against the camera's velocity.
        /// </summary>
        public static readonly float DefaultSpringDamping = 600.0f;

        /// <summary>
        /// Default mass of the camera on the spring.
        /// </summary>
        public static readonly float DefaultCameraMass = 50.0f;

        #endregion
    }
}
