/*
 * Reads a scene description from an XML file and builds the running scene from it. ReloadScene
 * parses the file into a SceneElement, rebuilds UI buttons, pushes camera settings, creates the
 * skybox, terrain, actors, sprites and text in SceneManager, raises SceneReloaded, and then turns
 * the file watcher on or off according to the scene's AutoReload flag. LoadGraphicsDeviceSettings
 * separately parses the file to apply window title, back-buffer size and full-screen mode. When
 * the watcher is on, writing the file triggers ReloadScene again, in the game's next update.
 */
using System;
using System.IO;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Bespoke.Common;
using Bespoke.Games.Framework.UI;
using Bespoke.Games.Framework.UI.Configuration;

namespace Bespoke.Games.Framework.SceneLoading
{
	/// <summary>
	/// SceneLoader loads both the Scene and all the contents therein such as SkyBox, Terrain, and 
	/// all the Actor objects in the Scene.  It also reads meta information about the Scene such as 
	/// width, height and whether it is fullscreen or not, and applies it to the Game object when there is one.
	/// 
	/// The Scene uses Xml for configuration.
	/// </summary>
	public class SceneLoader
	{
		private Game mGame;

		private IServiceProvider mServiceProvider;
		private GraphicsDeviceManager mGraphicsDeviceManager;
		private GraphicsDevice mGraphicsDevice;

		/// <summary>
		/// False whenever no parsed scene is held: set by Clear and by a failed parse, true only
		/// after parsing succeeds.
		/// </summary>
		private bool mSceneIsLoaded;

		private string mConfigFileName;
		private SceneElement mSceneElement;

		private UIManager mUIManager;
		private ICamera mCamera;

		/// <summary>
		/// Watches the working directory for changes to the config file; it stays disabled until a
		/// reload finds AutoReload set.
		/// </summary>
		private FileSystemWatcher mFileSystemWatcher;

		/// <summary>
		/// Set by the watcher's thread when the file changes; the game's thread reloads the scene
		/// at its next update (ReloadComponent) and clears it.
		/// </summary>
		private volatile bool mReloadPending;
		private ReloadComponent mReloadComponent;

		#region Events
		public delegate void SceneReloadedHandler(object sender, EventArgs e);
		public event SceneReloadedHandler SceneReloaded;
		#endregion

		#region Properties
		public bool SceneIsLoaded
		{
			get { return mSceneIsLoaded; }
		}

		/// <summary>
		/// Reads through to the parsed scene, so it needs a scene to have been loaded.
		/// </summary>
		public bool AutoReload
		{
			get { return mSceneElement.AutoReload; }
		}

		public SceneElement Scene
		{
			get { return mSceneElement; }
		}
		#endregion

		/// <summary>
		/// Keeping the Game lets InitializeGraphicsDevice set the window title; the other
		/// constructor leaves it null, so the title is skipped.
		/// </summary>
		public SceneLoader(Game game, string fileName)
		{
			Assert.ParamIsNotNull("game", game);

			mGame = game;
			mGraphicsDevice = game.GraphicsDevice;
			Initialize(game.Services, fileName);
		}

		public SceneLoader(
			IServiceProvider serviceProvider,
			GraphicsDevice graphicsDevice,
			string fileName)
		{
			mGraphicsDevice = graphicsDevice;
			Initialize(serviceProvider, fileName);
		}

		/// <summary>
		/// The camera is kept for later automatic reloads, which reuse it.
		/// </summary>
		public void LoadScene(ICamera camera)
		{
			mCamera = camera;
			ReloadScene();
		}

		/// <summary>
		/// A parse failure throws out of here before the scene is rebuilt or the watcher state
		/// changes, leaving Scene null and SceneIsLoaded false.
		/// </summary>
		public void ReloadScene()
		{
			Clear();

			// Load up the Scene data
			ParseConfig();
			mSceneIsLoaded = true;

			PopulateSceneManager();
			OnSceneReloaded();

			// Runs after every successful reload, so editing AutoReload in the file turns watching
			// on or off at the next reload.
			mFileSystemWatcher.EnableRaisingEvents = mSceneElement.AutoReload;
			if (mSceneElement.AutoReload && mGame != null && mReloadComponent == null)
			{
				mReloadComponent = new ReloadComponent(mGame, this);
				mGame.Components.Add(mReloadComponent);
			}
		}

		/// <summary>
		/// Parses the file on its own so window settings can be applied before the scene is built;
		/// it also records the GraphicsDeviceManager, which PopulateSceneManager later uses to pick
		/// its service lookup.
		/// </summary>
		public void LoadGraphicsDeviceSettings()
		{
			// Determine whether the TargetGame is a GraphicsDeviceManager.  If it is then cast the type and continue
			// if it isn't then set it to null so that we can skip the targetGraphicsDeviceManager code.

			IGraphicsDeviceManager service = (IGraphicsDeviceManager)mServiceProvider.GetService(typeof(IGraphicsDeviceManager));

			// The service is only used when it is the concrete GraphicsDeviceManager; any other
			// implementation leaves the field null and back-buffer settings are skipped.
			mGraphicsDeviceManager = service as GraphicsDeviceManager;
			if (mGraphicsDeviceManager != null)
			{
				mGraphicsDevice = mGraphicsDeviceManager.GraphicsDevice;
			}

			Clear();
			ParseConfig();
			mSceneIsLoaded = true;

			InitializeGraphicsDevice();
		}

		public void Clear()
		{
			mSceneIsLoaded = false;
			mSceneElement = null;
		}

		private void ParseConfig()
		{
			try
			{
				// Load up the Scene data
				XmlDocument doc = new XmlDocument();
				// With no resolver, external resources referenced by the XML (such as DTDs) are
				// not fetched.
				doc.XmlResolver = null;
				doc.Load(mConfigFileName);
				mSceneElement = new SceneElement(doc.DocumentElement);
			}
			catch
			{
				// Clearing before rethrowing means no half-built scene is kept after a bad file.
				Clear();
				throw;
			}
		}

		//Attempts to initialize the application Window using the properties of the Scene
		private void InitializeGraphicsDevice()
		{
			if (mGame != null)
			{
				mGame.Window.Title = mSceneElement.WindowTitle;
			}

			if (mGraphicsDeviceManager != null)
			{
				mGraphicsDeviceManager.PreferredBackBufferWidth = mSceneElement.Width;
				mGraphicsDeviceManager.PreferredBackBufferHeight = mSceneElement.Height;
				mGraphicsDeviceManager.ApplyChanges();
				// ToggleFullScreen flips the current mode, so it runs only when the scene asks for
				// full screen, after the buffer size has been applied.
				if (mSceneElement.FullScreen)
				{
					mGraphicsDeviceManager.ToggleFullScreen();
				}
			}
		}

		// Fires off the reloaded event

		#region Fire Events
		private void OnSceneReloaded()
		{
			if (SceneReloaded != null)
			{
				SceneReloaded(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Initialization
		//Sets all of the necessary properties of the SceneManager
		private void PopulateSceneManager()
		{
			// Add the UIManager buttons to the application
			if (mUIManager != null)
			{
				// Existing controls are dropped so a reload replaces buttons rather than adding
				// duplicates.
				mUIManager.Clear();

				// Add buttons to the game
				foreach (ButtonElement button in mSceneElement.ButtonElements)
				{
					mUIManager.AddControl(button.ToButton(mUIManager));
				}

				mUIManager.Initialize();
			}

			// Obtain the graphics service, refreshing the GraphicsDeviceManager when one is in use
			IGraphicsDeviceService graphicsService = (IGraphicsDeviceService)mServiceProvider.GetService(typeof(IGraphicsDeviceManager));

			// Only re-reads the manager when LoadGraphicsDeviceSettings found one; otherwise the
			// plain IGraphicsDeviceService is requested instead.
			if (mGraphicsDeviceManager != null)
			{
				mGraphicsDeviceManager = graphicsService as GraphicsDeviceManager;
				if (mGraphicsDeviceManager != null)
				{
					// Pull the GraphicsDevice from the Game
					mGraphicsDevice = mGraphicsDeviceManager.GraphicsDevice;
				}
			}
			else
			{
				graphicsService = (IGraphicsDeviceService)mServiceProvider.GetService(typeof(IGraphicsDeviceService));
			}

			// The IGraphicsDeviceService object is used for reinitialization purposes in the case that
			//  the game window is resized
			SceneManager.BeginInitialization(graphicsService);
			SceneManager.Clear();

			// Have the camera object passed in perform initialization logic
			if (mCamera != null)
			{
				// Camera settings from the file override the caller's camera, and the projection
				// is rebuilt from them straight away.
				if (mSceneElement.Camera != null)
				{
					mCamera.Position = mSceneElement.Camera.Position;
					mCamera.Orientation = mSceneElement.Camera.Orientation;
					mCamera.Direction = mSceneElement.Camera.Direction;
					mCamera.AspectRatio = mSceneElement.Camera.AspectRatio;
					mCamera.FieldOfView = mSceneElement.Camera.FOV;
					mCamera.NearPlaneDistance = mSceneElement.Camera.NearPlaneDistance;
					mCamera.FarPlaneDistance = mSceneElement.Camera.FarPlaneDistance;
					mCamera.LookAtOffset = mSceneElement.Camera.LookAtOffset;
					mCamera.UpdateProjectionMatrix();
				}

				// Skybox, terrain and every scene object are only created when a camera was
				// supplied; without one the scene manager is left empty.
				SceneManager.SkyBox = (mSceneElement.SkyBox != null) ? mSceneElement.SkyBox.ToSkyBox(mServiceProvider, mGraphicsDevice, mCamera) : null;
				SceneManager.Terrain = (mSceneElement.Terrain != null) ? mSceneElement.Terrain.ToTerrain(mServiceProvider, mGraphicsDevice, mCamera) : null;
			}

			if (mCamera != null)
			{
				foreach (ActorElement actorElement in mSceneElement.Actors)
				{
					SceneManager.AddSceneObject<Actor>(actorElement.ToActor(mGraphicsDevice, mCamera));
				}

				foreach (DynamicActorElement dynamicActorElement in mSceneElement.DynamicActors)
				{
					SceneManager.AddSceneObject<DynamicActor>(dynamicActorElement.ToDynamicActor(mGraphicsDevice, mCamera));
				}

				foreach (AnimatedDynamicActorElement animatedDynamicActor in mSceneElement.AnimatedDynamicActors)
				{
					SceneManager.AddSceneObject<AnimatedDynamicActor>(animatedDynamicActor.ToAnimatedDynamicActor(mGraphicsDevice, mCamera));
				}

				foreach (SpriteElement spriteElement in mSceneElement.Sprites)
				{
					SceneManager.AddSceneObject<Sprite>(spriteElement.ToSprite(mGraphicsDevice));
				}

				foreach (String2DElement string2DElement in mSceneElement.String2Ds)
				{
					SceneManager.AddSceneObject<String2D>(string2DElement.ToString2D());
				}
			}

			// Initialization runs between the Begin and End calls so all objects added above are
			// set up together with the camera.
			SceneManager.Initialize(mCamera);

			SceneManager.EndInitialization();
		}

		private void Initialize(IServiceProvider serviceProvider, string fileName)
		{
			Assert.ParamIsNotNull("serviceProvider", serviceProvider);
			Assert.ParamIsNotNull("fileName", fileName);

			// This class utilizes the services provided by the Game object, such as the
			// IGraphicsDeviceService
			mServiceProvider = serviceProvider;
			// The UI manager is optional; when the service is absent no buttons are built.
			mUIManager = (UIManager)mServiceProvider.GetService(typeof(UIManager));
			mConfigFileName = fileName;

			mFileSystemWatcher = new FileSystemWatcher();
			// The filter is the file name, matched within the current working directory.
			mFileSystemWatcher.Path = Environment.CurrentDirectory;
			mFileSystemWatcher.Filter = fileName;
			mFileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime;
			mFileSystemWatcher.Changed += new FileSystemEventHandler(mFileSystemWatcher_Changed);
			mFileSystemWatcher.EnableRaisingEvents = false;
		}
		#endregion

		/// <summary>
		/// FileSystemWatcher raises this on a thread-pool thread, so it only flags the change: the
		/// scene is rebuilt on the game's thread, between its frames. Without a Game there is no
		/// game loop, and the reload runs here.
		/// </summary>
		private void mFileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			mReloadPending = true;
			if (mGame == null)
			{
				ReloadPendingScene();
			}
		}

		private void ReloadPendingScene()
		{
			if (!mReloadPending)
			{
				return;
			}

			mReloadPending = false;
			// A save raises the change while the file is still being written, too; a file that
			// does not parse yet is logged, and the change event of the finished write reloads it.
			try
			{
				ReloadScene();
			}
			catch (Exception ex)
			{
				LogManager.Write("Error reloading scene " + mConfigFileName + ": " + ex.Message);
			}
		}

		/// <summary>
		/// Reloads a changed scene file in the game's Update, on the game's thread.
		/// </summary>
		private class ReloadComponent : GameComponent
		{
			private SceneLoader mSceneLoader;

			public ReloadComponent(Game game, SceneLoader sceneLoader)
				: base(game)
			{
				mSceneLoader = sceneLoader;
			}

			public override void Update(GameTime gameTime)
			{
				mSceneLoader.ReloadPendingScene();
			}
		}
	}
}
