using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Xml;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;
using Bespoke.Common.Net;
using Xunit;


namespace CommonTests
{
    using Assert = Xunit.Assert;

    public class XmlHelperTests
    {
        private static XmlNode Node(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        [Fact]
        public void RequiredMissingThrowsOptionalMissingGivesDefaultBadValueThrows()
        {
            XmlNode node = Node("<e width=\"abc\" />");
            Assert.Throws<XmlException>(() => XmlHelper.GetAttribute<int>(node, "height"));
            Assert.Equal(7, XmlHelper.GetAttribute(node, "height", false, 7));
            Assert.Throws<FormatException>(() => XmlHelper.GetAttribute(node, "width", false, 7));
        }

        [Fact]
        public void WrittenValuesReadBackWhateverTheCulture()
        {
            System.Globalization.CultureInfo previous = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                string xml = string.Format("<e f=\"{0}\" t=\"{1}\" r=\"{2}\" p=\"{3}\" ip=\"{4}\" b=\"{5}\" />",
                    XmlHelper.ToString(1.5f), XmlHelper.ToString(TransmissionType.Multicast),
                    XmlHelper.ToString<RotateFlipType>(RotateFlipType.Rotate90FlipX), XmlHelper.ToString(new Point(3, -4)),
                    XmlHelper.ToString(IPAddress.Parse("127.0.0.2")), XmlHelper.ToString(true));
                XmlNode node = Node(xml);
                Assert.Equal(1.5f, XmlHelper.GetAttribute<float>(node, "f"));
                Assert.Equal(TransmissionType.Multicast, XmlHelper.GetAttribute<TransmissionType>(node, "t"));
                Assert.Equal(RotateFlipType.Rotate90FlipX, XmlHelper.GetAttribute<RotateFlipType>(node, "r"));
                Assert.Equal(new Point(3, -4), XmlHelper.GetAttribute<Point>(node, "p"));
                Assert.Equal(IPAddress.Parse("127.0.0.2"), XmlHelper.GetAttribute<IPAddress>(node, "ip"));
                Assert.True(XmlHelper.GetAttribute<bool>(node, "b"));
                Assert.Equal(TransmissionType.Both, XmlHelper.GetAttribute<TransmissionType>(Node("<e t=\"both\" />"), "t"));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = previous;
            }
        }
    }

    public class LinearAlgebraTests
    {
        [Fact]
        public void InverseTimesMatrixIsIdentityAndProductIsRowByColumn()
        {
            Matrix matrix = new Matrix(3);
            double[,] values = { { 0, 2, 1 }, { 1, 1, 0 }, { 3, 0, 1 } };
            for (int row = 0; row < 3; row++)
                for (int col = 0; col < 3; col++)
                    matrix[row, col] = values[row, col];

            Matrix identity = matrix * matrix.Inverse();
            for (int row = 0; row < 3; row++)
                for (int col = 0; col < 3; col++)
                    Assert.Equal(row == col ? 1.0 : 0.0, identity[row, col], 9);

            Matrix left = new Matrix(1, 2);
            left[0, 0] = 1; left[0, 1] = 2;
            Matrix right = new Matrix(2, 1);
            right[0, 0] = 3; right[1, 0] = 4;
            Matrix product = left * right;
            Assert.Equal(1, product.rows);
            Assert.Equal(1, product.cols);
            Assert.Equal(11.0, product.Data[0, 0]);
            Assert.Throws<ArgumentException>(() => left * left);
        }

        [Fact]
        public void SingularMatrixInverseHoldsNaN()
        {
            Matrix matrix = new Matrix(2);
            matrix[0, 0] = 1; matrix[0, 1] = 2; matrix[1, 0] = 2; matrix[1, 1] = 4;
            Matrix inverse = matrix.Inverse();
            Assert.True(double.IsNaN(inverse[1, 1]) || double.IsInfinity(inverse[1, 1]));
        }

        [Fact]
        public void VectorArithmeticAndSaveLoad()
        {
            Vector2 a = new Vector2(new Point(3, 4));
            Vector2 b = new Vector2(1, 1);
            Assert.Equal(5f, a.Length());
            Assert.Equal(new Vector2(2, 3), a - b);
            Assert.Equal(new Vector2(4, 5), a + b);
            Assert.Equal(new Vector2(-3, -4), -a);
            Assert.Equal(new Vector2(6, 8), 2f * a);
            Assert.Equal(7f, Vector2.Dot(a, b));
            Assert.Equal(5f, Vector2.Distance(a, Vector2.Zero));
            a.Normalize();
            Assert.Equal(new Vector2(0.6f, 0.8f), a);

            MemoryStream stream = new MemoryStream();
            b.Save(new BinaryWriter(stream));
            stream.Position = 0;
            Assert.Equal(b, Vector2.Load(new BinaryReader(stream)));
        }
    }

    public class CommandLineParserTests
    {
        [Fact]
        public void NamesMatchIgnoringCaseInBothForms()
        {
            CommandLineParser parser = new CommandLineParser(new[] { "-port", "5000", "--transmissionType=Multicast", "-offset", "-3", "-verbose" });
            Assert.Equal("5000", parser["PORT"]);
            Assert.Equal("Multicast", parser["transmissiontype"]);
            Assert.Equal("-3", parser["offset"]);
            Assert.True(parser.ContainsKey("verbose"));
            Assert.False(parser.ContainsKey("multicastAddress"));
            Assert.Throws<ArgumentException>(() => new CommandLineParser(new[] { "stray" }));
        }
    }

    public class LibraryTests
    {
        [Fact]
        public void ProximityIsInclusive()
        {
            Assert.True(Library.ValuesInProximity(1.0f, 1.5f, 0.5f));
            Assert.False(Library.ValuesInProximity(1.0f, 1.6f, 0.5f));
            DateTime now = DateTime.Now;
            Assert.True(Library.ValuesInProximity(now, now.AddMilliseconds(-10), TimeSpan.FromMilliseconds(10)));
            Assert.False(Library.ValuesInProximity(now, now.AddMilliseconds(11), TimeSpan.FromMilliseconds(10)));
        }
    }
}
