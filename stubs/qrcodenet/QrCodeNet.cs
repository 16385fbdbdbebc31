// Stand-in for Gma.QrCodeNet (not served): QrEncoder, QrCode, BitMatrix and the GraphicsRenderer
// that the invoice screens call. The encoding itself is handed on to the served QRCoder package.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    /// <summary>
    /// Encodes text through QRCoder and draws the symbol with GDI+. ErrorCorrectionLevel has only H
    /// and QuietZoneModules has only Zero, whereas Gma.QrCodeNet also offers L, M and Q, and quiet
    /// zones of Two and Four.
    /// </summary>
    public enum ErrorCorrectionLevel
    {
        H
    }

    /// <summary>Matriz de módulos (true = oscuro), sin zona de silencio.</summary>
    public class BitMatrix
    {
        private readonly bool[,] modulos;

        internal BitMatrix(bool[,] modulos) { this.modulos = modulos; }

        public int Width { get { return modulos.GetLength(0); } }

        public bool this[int x, int y] { get { return modulos[x, y]; } }
    }

    public class QrCode
    {
        public BitMatrix Matrix { get; internal set; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel nivel;

        /// <summary>
        /// The level is stored, but TryEncode always asks QRCoder for level H, whereas
        /// Gma.QrCodeNet encodes at the level it is given.
        /// </summary>
        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel) { nivel = errorCorrectionLevel; }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = new QrCode();
            if (content == null) return false;
            try
            {
                using (QRCodeGenerator generador = new QRCodeGenerator())
                using (QRCodeData datos = generador.CreateQrCode(content, QRCodeGenerator.ECCLevel.H))
                {
                    // QRCoder keeps a quiet zone around the symbol; the matrix here holds the symbol only.
                    int total = datos.ModuleMatrix.Count;
                    int lado = datos.Version * 4 + 17;
                    int borde = (total - lado) / 2;
                    bool[,] modulos = new bool[lado, lado];
                    for (int y = 0; y < lado; y++)
                        for (int x = 0; x < lado; x++)
                            modulos[x, y] = datos.ModuleMatrix[y + borde][x + borde];
                    qrCode.Matrix = new BitMatrix(modulos);
                }
                return true;
            }
            catch (ArgumentException) { return false; }
            catch (InvalidOperationException) { return false; }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules
    {
        Zero = 0
    }

    /// <summary>Imagen de lado fijo en píxeles, con la zona de silencio dada en módulos.</summary>
    public class FixedCodeSize
    {
        private readonly int lado;
        private readonly QuietZoneModules silencio;

        public FixedCodeSize(int qrCodeWidth, QuietZoneModules quietZone)
        {
            lado = qrCodeWidth;
            silencio = quietZone;
        }

        internal int Lado { get { return lado; } }

        internal int ModulosSilencio { get { return (int)silencio; } }
    }

    public class GraphicsRenderer
    {
        private readonly FixedCodeSize tamano;
        private readonly Brush oscuro;
        private readonly Brush claro;

        public GraphicsRenderer(FixedCodeSize sizeCalculator, Brush darkBrush, Brush lightBrush)
        {
            tamano = sizeCalculator;
            oscuro = darkBrush;
            claro = lightBrush;
        }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            if (matrix == null) throw new ArgumentNullException("matrix");
            int modulos = matrix.Width + 2 * tamano.ModulosSilencio;
            int lado = tamano.Lado;
            float paso = (float)lado / modulos;
            using (Bitmap imagen = new Bitmap(lado, lado))
            {
                using (Graphics g = Graphics.FromImage(imagen))
                {
                    g.FillRectangle(claro, 0, 0, lado, lado);
                    for (int y = 0; y < matrix.Width; y++)
                        for (int x = 0; x < matrix.Width; x++)
                            if (matrix[x, y])
                                g.FillRectangle(oscuro, (x + tamano.ModulosSilencio) * paso,
                                    (y + tamano.ModulosSilencio) * paso, paso, paso);
                }
                imagen.Save(stream, imageFormat);
            }
        }
    }
}
