/*
 * SceneManager's buckets and names, and picking actors through the camera.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    [Collection("Game")]
    public class SceneManagerTests
    {
        private readonly GameFixture mFixture;

        public SceneManagerTests(GameFixture fixture)
        {
            mFixture = fixture;
            // SceneManager is static and shared across tests, so each test resets it and clears
            // every bucket before adding its own actors.
            SceneManager.BeginInitialization(fixture.Game.Graphics);
            SceneManager.Clear();
        }

        /// <summary>
        /// A cube actor at scale 20. The camera is optional and is only passed by the picking test.
        /// </summary>
        private DynamicActor Unit(string name, Vector3 position, ICamera camera = null)
        {
            DynamicActor actor = new DynamicActor(null, name, TestModels.Cube(mFixture.Game.GraphicsDevice), camera);
            actor.Position = position;
            actor.Scale = 20;
            return actor;
        }

        [Fact]
        public void AddSceneObject_FilesByDeclaredTypeAndKeepsNamesUnique()
        {
            // The generic type argument, not the object's runtime type, picks the bucket. Two
            // DynamicActors both named Boat end up one in Actors and one in DynamicActors.
            SceneManager.AddSceneObject<Actor>(Unit("Boat", Vector3.Zero));
            SceneManager.AddSceneObject<DynamicActor>(Unit("Boat", Vector3.Zero));

            Assert.Single(SceneManager.Actors);
            Assert.Single(SceneManager.DynamicActors);
            // Boat is already taken in the Actor bucket, so the next free name gets a 1 added to
            // it. With a null name, the type's own name, Sprite, is offered.
            Assert.Equal("Boat1", SceneManager.GetAvailableSceneObjectName("Boat", SceneObjectType.Actor));
            Assert.Equal("Sprite", SceneManager.GetAvailableSceneObjectName(null, SceneObjectType.Sprite));
            // A repeated name in the same bucket throws ArgumentException.
            Assert.Throws<ArgumentException>(() => SceneManager.AddSceneObject<Actor>(Unit("Boat", Vector3.Zero)));
            // Assert.Throws needs the exact type, so a type argument with no bucket of its own
            // throws a plain Exception.
            Assert.Throws<Exception>(() => SceneManager.AddSceneObject<ISceneObject>(Unit("Other", Vector3.Zero)));
        }

        [Fact]
        public void SelectActor_PicksTheActorUnderThePointer()
        {
            CameraComponent camera = new CameraComponent(mFixture.Game);
            camera.Position = new Vector3(0, 0, 500);
            camera.AspectRatio = 800f / 600f;
            // The camera is initialised and updated once so that its view and projection matrices
            // are set before SceneManager uses it.
            camera.Initialize();
            camera.Update(GameFixture.Frame());
            SceneManager.Initialize(camera);
            SceneManager.AddSceneObject<DynamicActor>(Unit("Left", new Vector3(-100, 0, 0), camera));
            SceneManager.AddSceneObject<DynamicActor>(Unit("Right", new Vector3(100, 0, 0), camera));

            Viewport viewport = mFixture.Game.GraphicsDevice.Viewport;
            // Projecting the Right actor's centre through the same matrices and viewport gives the
            // screen point that should pick it.
            Vector3 right = viewport.Project(new Vector3(100, 0, 0), camera.ProjectionMatrix, camera.ViewMatrix, Matrix.Identity);

            Assert.Equal("Right", SceneManager.SelectActor(right.X, right.Y, 0).Name);
            // A point near the top centre of the screen is between the two actors and above them,
            // so nothing is picked and the result is null.
            Assert.Null(SceneManager.SelectActor(viewport.Width / 2, 10, 0));

            // Seen from behind (looking along +Z), the actor in front is the one with smaller Z.
            SceneManager.AddSceneObject<DynamicActor>(Unit("Front", new Vector3(0, 0, -100), camera));
            SceneManager.AddSceneObject<DynamicActor>(Unit("Back", new Vector3(0, 0, 100), camera));
            camera.Position = new Vector3(0, 0, -500);
            camera.Direction = Vector3.Backward;
            camera.Update(GameFixture.Frame());
            // At the screen centre the camera ray, starting from z = -500, goes through Front (400
            // away) before Back (600 away), so the nearer actor wins. Left and Right are off to
            // the sides and do not hit that ray.
            Assert.Equal("Front", SceneManager.SelectActor(viewport.Width / 2, viewport.Height / 2, 0).Name);
        }
    }
}
