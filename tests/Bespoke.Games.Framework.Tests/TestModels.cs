/*
 * A unit cube built in code as an XNA Model (one bone, one mesh, a BasicEffect), for the tests
 * that place actors.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework.Tests
{
    /// <summary>
    /// Builds a Model by hand from vertex and index buffers, so tests get a unit cube centred on
    /// the origin without loading content.
    /// </summary>
    public static class TestModels
    {
        public static Model Cube(GraphicsDevice graphicsDevice)
        {
            VertexPositionColor[] vertices = new VertexPositionColor[8];
            for (int i = 0; i < 8; i++)
            {
                // Bits 0, 1 and 2 of i pick x, y and z, each as -0.5 or +0.5: i = 6 (binary 110)
                // gives (-0.5, 0.5, 0.5).
                vertices[i] = new VertexPositionColor(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f), Color.Gray);
            }
            // Two triangles for each of the six faces, 36 indices in all; for example 0, 2, 1 and
            // 1, 2, 3 cover the face z = -0.5.
            short[] indices = { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };

            ModelMeshPart part = new ModelMeshPart();
            part.VertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionColor), vertices.Length, BufferUsage.None);
            part.VertexBuffer.SetData(vertices);
            part.IndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.None);
            part.IndexBuffer.SetData(indices);
            part.NumVertices = vertices.Length;
            part.PrimitiveCount = indices.Length / 3;

            ModelBone bone = new ModelBone();
            bone.Index = 0;
            bone.Name = "Cube";
            bone.Transform = Matrix.Identity;
            ModelMesh mesh = new ModelMesh(graphicsDevice, new List<ModelMeshPart> { part });
            mesh.Name = "Cube";
            mesh.ParentBone = bone;
            // 0.87 is just above half the cube's diagonal, √3 / 2 ≈ 0.866, so the sphere holds all
            // eight corners.
            mesh.BoundingSphere = new BoundingSphere(Vector3.Zero, 0.87f);
            part.Effect = new BasicEffect(graphicsDevice) { VertexColorEnabled = true };
            bone.AddMesh(mesh);

            Model model = new Model(graphicsDevice, new List<ModelBone> { bone }, new List<ModelMesh> { mesh });
            model.Root = bone;
            return model;
        }
    }
}
