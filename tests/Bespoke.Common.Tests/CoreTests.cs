/*
 * Covers three helpers: XmlHelper attribute reading and writing, Matrix inversion and
 * multiplication, and CommandLineParser's case-insensitive lookup. The culture test switches the
 * current culture and restores it in a finally block, so other tests see the culture they started
 * with.
 */
using System;
using System.Drawing;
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
            // A missing required attribute throws XmlException. A missing optional one returns the
            // default. A present but unparsable value throws FormatException even when the
            // attribute is optional.
            Assert.Throws<XmlException>(() => XmlHelper.GetAttribute<int>(node, "height"));
            Assert.Equal(7, XmlHelper.GetAttribute(node, "height", false, 7));
            Assert.Throws<FormatException>(() => XmlHelper.GetAttribute(node, "width", false, 7));
        }

        [Fact]
        public void WrittenValuesReadBackWhateverTheCulture()
        {
            System.Globalization.CultureInfo previous = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so this checks that writing
            // and reading agree under a culture where 1.5 could become "1,5".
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
                // Lowercase "both" parses, so enum names are read without regard to case.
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
            // Determinant 0·1 − 2·1 + 1·(0 − 3) = −5, which is nonzero, so the matrix is
            // invertible.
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
            // A 1×2 times a 2×1 gives a 1×1 holding 1·3 + 2·4 = 11.
            Matrix product = left * right;
            Assert.Equal(1, product.rows);
            Assert.Equal(1, product.cols);
            Assert.Equal(11.0, product.Data[0, 0]);
            // A 1×2 times a 1×2 has mismatched inner dimensions (2 against 1) and throws.
            Assert.Throws<ArgumentException>(() => left * left);
        }
    }

    public class CommandLineParserTests
    {
        [Fact]
        public void NamesMatchIgnoringCase()
        {
            // Arguments come in dash-prefixed name and value pairs.
            CommandLineParser parser = new CommandLineParser(new[] { "-port", "5000", "-transmissionType", "Multicast" });
            Assert.Equal("5000", parser["PORT"]);
            Assert.Equal("Multicast", parser["transmissiontype"]);
            Assert.False(parser.ContainsKey("multicastAddress"));
            // A value with no preceding name is rejected.
            Assert.Throws<ArgumentException>(() => new CommandLineParser(new[] { "stray" }));
        }
    }
}
