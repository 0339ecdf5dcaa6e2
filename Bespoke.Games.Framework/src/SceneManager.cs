/*
 * Holds one shared scene behind static accessors. It keeps a service container with a content
 * manager, the graphics device and the camera. It also keeps game components and scene objects,
 * grouped by SceneObjectType into lists sorted by name. The static constructor registers a content
 * pipeline for each ContentType and then creates the single instance. A host calls
 * BeginInitialization with the device service, then Initialize with a camera, then
 * EndInitialization; until then Update and Draw return at once. Update and Draw each hold a lock
 * on the instance and pass GameTime to components first, then to each scene object kind in a fixed
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Bespoke.Common;
using System.Collections.ObjectModel;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Every public member is static and goes through sInstance, so the private constructor runs
    /// once, from the static constructor.
    /// </summary>
    public class SceneManager
    {
        #region Fields

        #region Static Fields
        /*This is essentially static data available to all the scene manager classes */
        private static readonly Dictionary<ContentType, ContentPipeline> sContentPipelines;
        #endregion

        /// <summary>
        /// Assigned at the end of the static constructor; every static property and method
        /// dereferences it.
        /// </summary>
        private static SceneManager sInstance;

        ServiceContainer mServices;
        ContentManager mContentManager;
        GraphicsDevice mGraphicsDevice;
        ICamera mCamera;
        List<GameComponent> mComponents;
        List<GameComponent> mDrawableComponents;        
        /// <summary>
        /// Holds one list for each SceneObjectType value, all created in the constructor, so
        /// indexing by any enum value finds a list. Lists are keyed by object name, so a name can
        /// appear only once within a kind. Values come back in name order, which sets the update
        /// and draw order within a kind.
        /// </summary>
        Dictionary<SceneObjectType, SortedList<string, ISceneObject>> mSceneObjects;
        ContentLibrary mContentLibrary;

        /*This bool is used to control when initialize, update
        and draw will do the actual work. Typically, we only want to
        actually update or draw if the scene manager is entirely initialized.
        */
        bool mIsInitialized; 

        #endregion

        #region Properties        
        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it are seen by
        /// every caller.
        /// </summary>
        public static Dictionary<ContentType, ContentPipeline> ContentPipelines
        {
            get { return SceneManager.sContentPipelines; }
        }

        /// <summary>
        /// These accessors read the single instance; GraphicsDevice stays null until
        /// BeginInitialization and Camera stays null until Initialize.
        /// </summary>
        public static ServiceContainer Services
        {
            get { return sInstance.mServices; }
        }
        public static GraphicsDevice GraphicsDevice
        {
            get { return sInstance.mGraphicsDevice; }
        }
        public static ContentManager Content
        {
            get { return sInstance.mContentManager; }
        }

        public static ICamera Camera
        {
            get { return sInstance.mCamera; }
        }

        /// <summary>
        /// Exposes the live lists, so objects added through them skip the type mapping done by
        /// AddSceneObject.
        /// </summary>
        public static Dictionary<SceneObjectType, SortedList<string, ISceneObject>> SceneObjects
        {
            get { return sInstance.mSceneObjects; }
        }

        public static ContentLibrary ContentLibrary
        {
            get { return sInstance.mContentLibrary; }
            set { sInstance.mContentLibrary = value; }
        }
        /// <summary>
        /// At most one sky box is kept: the setter empties the SkyBox list before adding, and
        /// assigning null only removes the current one. The getter casts the first entry to
        /// SkyBoxComponent and returns null when the list is empty.
        /// </summary>
        public static SkyBoxComponent SkyBox
        {
            get 
            {
                SortedList<string, ISceneObject> skyboxes = sInstance.mSceneObjects[SceneObjectType.SkyBox];
                return (skyboxes.Count > 0) ? (SkyBoxComponent)skyboxes.Values[0] : null; 
            }
            set
            {
                SortedList<string, ISceneObject> skyboxes = sInstance.mSceneObjects[SceneObjectType.SkyBox];
                if (skyboxes.Count > 0)
                {
                    skyboxes.Clear();
                }

                if (value != null)
                {
                    skyboxes.Add(value.Name, value);
                }
            }
        }
        /// <summary>
        /// Same single-slot rule as SkyBox, for the Terrain list; terrains are stored through this
        /// setter because GetSceneObjectType has no TerrainComponent case.
        /// </summary>
        public static TerrainComponent Terrain
        {
            get 
            {
                SortedList<string, ISceneObject> terrains = sInstance.mSceneObjects[SceneObjectType.Terrain];
                return (terrains.Count > 0) ? (TerrainComponent)terrains.Values[0] : null; 
            }
            set
            {
                SortedList<string, ISceneObject> terrains = sInstance.mSceneObjects[SceneObjectType.Terrain];
                if (terrains.Count > 0)
                {
                    terrains.Clear();
                }

                if (value != null)
                {
                    terrains.Add(value.Name, value);
                }
            }
        }

        /// <summary>
        /// Builds a new read-only list on each call, with non-drawable components first and then
        /// drawable ones; changes to the manager after the call do not show in it.
        /// </summary>
        public static ReadOnlyCollection<GameComponent> Components
        {
            get 
            {
                List<GameComponent> components = new List<GameComponent>(sInstance.mComponents);
                components.AddRange(sInstance.mDrawableComponents);
                return components.AsReadOnly(); 
            }
        }

        /// <summary>
        /// Values of the sorted list, so actors come in name order; SortedActors returns the keyed
        /// list itself.
        /// </summary>
        public static IList<ISceneObject> Actors
        {
            get { return sInstance.mSceneObjects[SceneObjectType.Actor].Values; }
        }

        public static SortedList<string, ISceneObject> SortedActors
        {
            get { return sInstance.mSceneObjects[SceneObjectType.Actor]; }
        }
        public static IList<ISceneObject> DynamicActors
        {
            get { return sInstance.mSceneObjects[SceneObjectType.DynamicActor].Values; }
        }

        public static IList<ISceneObject> AnimatedDynamicActors
        {
            get { return sInstance.mSceneObjects[SceneObjectType.AnimatedActor].Values; }
        } 
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the pipeline table before creating the instance. Each entry pairs a content type
        /// with the scene object kind it yields and the names of an importer and a processor.
        /// Effect and Gestures yield no scene object (SceneObjectType.None).
        /// </summary>
        static SceneManager()
        {
            sContentPipelines = new Dictionary<ContentType, ContentPipeline>();
            ContentPipeline pipeline = default(ContentPipeline);

            pipeline = new ContentPipeline(ContentType.Texture, SceneObjectType.Sprite, "TextureImporter", "TextureProcessor");            
            SceneManager.sContentPipelines.Add(ContentType.Texture, pipeline);

            pipeline = new ContentPipeline(ContentType.Model, SceneObjectType.Actor, "", "CustomModelProcessor");
            SceneManager.sContentPipelines.Add(ContentType.Model, pipeline);
            
            pipeline = new ContentPipeline(ContentType.Effect, SceneObjectType.None, "EffectImporter", "EffectProcessor");            
            SceneManager.sContentPipelines.Add(ContentType.Effect, pipeline);            

            pipeline = new ContentPipeline(ContentType.Font, SceneObjectType.String2D, "XmlImporter", "FontDescriptionProcessor");            
            SceneManager.sContentPipelines.Add(ContentType.Font, pipeline);

            pipeline = new ContentPipeline(ContentType.Terrain, SceneObjectType.Terrain, "TerrainContentImporter", "TerrainContentProcessor");            
            SceneManager.sContentPipelines.Add(ContentType.Terrain, pipeline);

            pipeline = new ContentPipeline(ContentType.Gestures, SceneObjectType.None, "TrainedGestureContentImporter", "TrainedGestureContentProcessor");
            SceneManager.sContentPipelines.Add(ContentType.Gestures, pipeline);

            pipeline = new ContentPipeline(ContentType.SkinnedModel, SceneObjectType.AnimatedActor, "", "SkinnedModelProcessor");
            SceneManager.sContentPipelines.Add(ContentType.SkinnedModel, pipeline);

            sInstance = new SceneManager();
        }

        /// <summary>
        /// Unloads the shared content manager when an instance is finalized.
        /// </summary>
        ~SceneManager()
        {
            Shutdown();            
        }
                

        /// <summary>
        /// The content manager is built over the manager's own service container, so services added
        /// later, such as the graphics device service, are visible to it when it loads.
        /// </summary>
        private SceneManager()
        {            
            mServices = new ServiceContainer();            
            mContentManager = new ContentManager(mServices);

            mComponents = new List<GameComponent>();
            mDrawableComponents = new List<GameComponent>();

            mSceneObjects = new Dictionary<SceneObjectType, SortedList<string, ISceneObject>>();
            // Enumerates every enum value, None included, so each kind starts with an empty list.
            foreach (SceneObjectType t in Enum.GetValues(typeof(SceneObjectType)))
            {
                mSceneObjects.Add(t, new SortedList<string, ISceneObject>());
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Empties every scene object list, sky box and terrain included; components and loaded
        /// content are kept.
        /// </summary>
        public static void Clear()
        {
            foreach (SceneObjectType t in Enum.GetValues(typeof(SceneObjectType)))
            {
                sInstance.mSceneObjects[t].Clear();
            }
        }
        /// <summary>
        /// The list is chosen by the compile-time type argument T, not the runtime type, so a call
        /// with T as ISceneObject, or as any type not named in GetSceneObjectType, throws.
        /// SortedList.Add throws ArgumentException when the name is already used within that kind.
        /// </summary>
        public static void AddSceneObject<T>(T sceneObject) where T : ISceneObject
        {
            SceneObjectType type = SceneManager.GetSceneObjectType(typeof(T));
            sInstance.mSceneObjects[type].Add(sceneObject.Name, sceneObject);
        }

        /// <summary>
        /// Uses the same type mapping as AddSceneObject; removing a name that is not present does
        /// nothing.
        /// </summary>
        public static void RemoveSceneObject<T>(T sceneObject) where T : ISceneObject
        {
            SceneObjectType type = SceneManager.GetSceneObjectType(typeof(T));
            sInstance.mSceneObjects[type].Remove(sceneObject.Name);
        }

        /// <summary>
        /// This method computes a name that is unique for the specified ISceneObject type. 
        /// The name is computed by the base name with a non-negative integer concatenated.
        /// The first available non-negative integer that results in a name that is not already
        /// In use is appened. For example, if base name is "Boat" and Boat1 has already been added
        /// to scene but Boat2 has not, then this method would return Boat2. 
        /// </summary>
        /// <param name="baseName">The basename of the ISceneObject type.</param>
        /// <param name="sceneObjectType">Indicates the type of the ISceneObject.</param>
        /// <returns>Returns the available name.</returns>
        public static string GetAvailableSceneObjectName(string baseName, SceneObjectType sceneObjectType)
        {
            // Trace: with base "Crate" while "Crate" and "Crate1" are taken, the loop tests Crate,
            // Crate1 and Crate2 and returns "Crate2". Index 0 is never appended, and an unused
            // base name comes back unchanged. Nothing is reserved, so the name stays free only
            // until another object takes it.
            int index = 0;

            if (String.IsNullOrEmpty(baseName))
            {
                baseName = sceneObjectType.ToString();                
            }

            string name = baseName;
            while (sInstance.mSceneObjects[sceneObjectType].ContainsKey(name))
            {
                ++index;

                name = baseName + index.ToString();
            }
            return name;
        }

        /// <summary>
        /// DrawableGameComponent objects go to their own list so Draw can reach them. Update runs
        /// both lists, the drawable ones last.
        /// </summary>
        public static void AddComponent(GameComponent component)
        {
            if (component is DrawableGameComponent)
            {
                sInstance.mDrawableComponents.Add(component);
            }
            else
            {
                sInstance.mComponents.Add(component);
            }
        }
        

        public static void RemoveComponent(GameComponent component)
        {
            if (component is DrawableGameComponent)
            {
                sInstance.mDrawableComponents.Remove(component);
            }
            else
            {
                sInstance.mComponents.Remove(component);
            }
        }

        /// <summary>
        /// Stores the camera, then initializes non-drawable components, then drawable ones, then
        /// scene objects by kind in enum order and by name. Scene objects are reached by reflection
        /// on their runtime type, so each must have exactly one public method named Initialize that
        /// takes no arguments. This method does not check mIsInitialized.
        /// </summary>
        public static void Initialize(ICamera camera)
        {
            sInstance.mCamera = camera;

            foreach (IGameComponent c in sInstance.mComponents)
            {
                c.Initialize(); 
            }

            foreach (DrawableGameComponent c in sInstance.mDrawableComponents)
            {
                c.Initialize();
            }

            foreach (SceneObjectType t in Enum.GetValues(typeof(SceneObjectType)))
            {
                foreach (ISceneObject sceneObject in sInstance.mSceneObjects[t].Values)
                {
                    System.Reflection.MethodInfo mi = sceneObject.GetType().GetMethod("Initialize");
                    mi.Invoke(sceneObject, null);
                }
            }
        }

        /// <summary>
        /// Sets the device used by SelectActor and clears mIsInitialized, so Update and Draw stop
        /// until EndInitialization. The service is registered only on the first call, so a later
        /// call with another service changes the device but keeps the first registered service.
        /// </summary>
        public static void BeginInitialization(IGraphicsDeviceService graphicsDeviceService)
        {
            Assert.ParamIsNotNull("graphicsDeviceService", graphicsDeviceService);

            sInstance.mGraphicsDevice = graphicsDeviceService.GraphicsDevice;
            if (sInstance.mServices.GetService(typeof(IGraphicsDeviceService)) == null)
            {
                sInstance.mServices.AddService<IGraphicsDeviceService>(graphicsDeviceService);
            }

            sInstance.mIsInitialized = false;
        }
                
        public static void EndInitialization()
        {
            sInstance.mIsInitialized = true;
        }

        /// <summary>
        /// Unloads everything loaded through Content; the finalizer also calls it.
        /// </summary>
        public static void Shutdown()
        {
            sInstance.mContentManager.Unload();
        }
                
        /// <summary>
        /// Does nothing before EndInitialization. Updates run in this order: components, drawable
        /// components, actors, dynamic actors, animated actors, then sprites. Sky box, terrain and
        /// String2D objects get no Update here.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            if (sInstance.mIsInitialized)
            {
                // Update and Draw lock the same object, so they never run at the same time; the
                // add and remove methods take no lock.
                lock (sInstance)
                {
                #region Component.Update
                    foreach (GameComponent component in sInstance.mComponents)
                    {
                        component.Update(gameTime);
                    }

                    foreach (DrawableGameComponent component in sInstance.mDrawableComponents)
                    {
                        component.Update(gameTime);
                    } 
                #endregion

                    #region SceneObject.Update
                    // Each foreach casts its entries to the loop type, so an object of another
                    // class placed in that list through SceneObjects throws InvalidCastException
                    // here.
                    foreach (Actor actor in sInstance.mSceneObjects[SceneObjectType.Actor].Values)
                    {
                        actor.Update(gameTime);
                    }
                    foreach (DynamicActor dynamicActor in sInstance.mSceneObjects[SceneObjectType.DynamicActor].Values)
                    {
                        dynamicActor.Update(gameTime);
                    }
                    foreach (AnimatedDynamicActor animatedActor in sInstance.mSceneObjects[SceneObjectType.AnimatedActor].Values)
                    {
                        animatedActor.Update(gameTime);
                    }

                    foreach (Sprite sprite in sInstance.mSceneObjects[SceneObjectType.Sprite].Values)
                    {
                        sprite.Update(gameTime);
                    }
                    #endregion                    
                }
            }
        }

        /// <summary>
        /// Draws in this order: sky box, terrain, drawable components, the three actor kinds,
        /// sprites, and String2D text last. The 2D sprites and text are therefore issued after all
        /// 3D content.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
            if (sInstance.mIsInitialized)
            {
                lock (sInstance)
                {
                    #region SkyBox.Draw          
                    SkyBoxComponent box = SkyBox;
                    if (box !=null)
                    {
                        box.Draw(gameTime);
                    }
                    #endregion

                    #region Terrain.Draw          
                    TerrainComponent terrain = Terrain;
                    if (terrain != null)
                    {
                        terrain.Draw(gameTime);
                    }
                    #endregion

                #region DrawableGameComponent.Draw
                    foreach (DrawableGameComponent component in sInstance.mDrawableComponents)
                    {
                        component.Draw(gameTime);
                    }
                    #endregion

                    #region SceneObject.Draw
                    foreach (Actor actor in sInstance.mSceneObjects[SceneObjectType.Actor].Values)
                    {
                        actor.Draw(gameTime);
                    }

                    foreach (DynamicActor dynamicActor in sInstance.mSceneObjects[SceneObjectType.DynamicActor].Values)
                    {
                        dynamicActor.Draw(gameTime);
                    }

                    foreach (AnimatedDynamicActor animatedActor in sInstance.mSceneObjects[SceneObjectType.AnimatedActor].Values)
                    {
                        animatedActor.Draw(gameTime);
                    }

                    foreach (Sprite sprite in sInstance.mSceneObjects[SceneObjectType.Sprite].Values)
                    {
                        sprite.Draw(gameTime);
                    }

                    foreach (String2D string2D in sInstance.mSceneObjects[SceneObjectType.String2D].Values)
                    {
                        string2D.Draw(gameTime);
                    }
                    #endregion
                }
            }
        }
#region SelectActor
        /// <summary>
        /// Picks the actor nearest along a ray cast from screen point (x, y), unprojecting z 0 and
        /// z 1 to the near and far planes. Actors, dynamic actors and animated actors are all
        /// tested against their BoundingSphere. Returns null when there is no camera or no sphere
        /// is hit. It reads the viewport of the device set by BeginInitialization.
        /// </summary>
        public static Actor SelectActor(float x, float y, float distanceThreshold)
        {
            Actor actorSelected = null;
            float selectedDistance = 0f;
           
            if (sInstance.mCamera != null)
            {
                Viewport viewport = sInstance.mGraphicsDevice.Viewport;

                Vector3 nearPoint = new Vector3(x, y, 0f);
                Vector3 farPoint = new Vector3(x, y, 1.0f);

                // start with identity world, as per normal MatrixUnproject is being used.
                Matrix world = Matrix.Identity;

                // cause z=0 matches to near point, the first vector is closer vector.
                Vector3 first = viewport.Unproject(nearPoint, sInstance.mCamera.ProjectionMatrix, sInstance.mCamera.ViewMatrix, world);
                Vector3 second = viewport.Unproject(farPoint, sInstance.mCamera.ProjectionMatrix, sInstance.mCamera.ViewMatrix, world);

                // calculate point and normal, cause we have two vectors from screen into tree dimension.
                Vector3 pickingVector = second - first;
                // Normalized so that the distances Intersects returns are measured in world units
                // along the ray.
                pickingVector.Normalize();

                
                Ray ray = new Ray(first, pickingVector);


                List<ISceneObject> allActors = new List<ISceneObject>(SceneManager.Actors);
                allActors.AddRange(SceneManager.DynamicActors);
                allActors.AddRange(SceneManager.AnimatedDynamicActors);

                // Each entry is cast to Actor, so every object in the three lists must be an
                // Actor.
                foreach (Actor actor in allActors)
                {
                    float?  intersectionDistance = ray.Intersects(actor.BoundingSphere);

                    if (intersectionDistance != null)
                    {
                        // The actor hit nearest along the ray, the one in front, is picked.
                        if (actorSelected == null)
                        {
                            actorSelected = actor;
                            selectedDistance = intersectionDistance.Value;
                        }
                        else if (intersectionDistance.Value < selectedDistance)
                        {
                            // Example: with hits at 12.5 and then 4.0, the first hit is taken and
                            // then replaced because 4.0 < 12.5. An equal distance keeps the actor
                            // found earlier.
                            actorSelected = actor;
                            selectedDistance = intersectionDistance.Value;
                        }
                    }
                }
            }

            
            return actorSelected;
        }
        #endregion
        /// <summary>
        /// Matches on the simple type name only, so a type with one of these names in any namespace
        /// matches. Terrain and None are never returned, and any other name throws.
        /// </summary>
        private static SceneObjectType GetSceneObjectType(Type type)
        {
            Assert.ParamIsNotNull("type", type);

            SceneObjectType sceneObjectType = SceneObjectType.None;

            switch (type.Name)
            {
                case "Actor":
                    sceneObjectType = SceneObjectType.Actor;
                    break;
                case "DynamicActor":
                    sceneObjectType = SceneObjectType.DynamicActor;
                    break;
                case "AnimatedDynamicActor":
                    sceneObjectType = SceneObjectType.AnimatedActor;
                    break;
                case "SkyBoxComponent":
                    sceneObjectType = SceneObjectType.SkyBox;
                    break;
                case "Sprite":
                    sceneObjectType = SceneObjectType.Sprite;
                    break;
                case "String2D":
                    sceneObjectType = SceneObjectType.String2D;
                    break;
                default:
                    throw new Exception("Unsupported scene object type: " + type.Name);
            }

            return sceneObjectType;
        }
        #endregion        
    }
}
