/*
 * Builds the installer window in code: a day or night palette, a sky scene of glow, cloud, ridges
 * and mist that animates in once the window renders, and a panel with a status line, a progress
 * bar and one button. Estado sets the text, the button caption and the action the button runs
 * together, so the window moves between unsupported, already installed, ready, downloading and
 * retry states. Instalar downloads the package, drives the bar from download progress, checks its
 * SHA-256 and starts it. With fotos, Foto saves numbered PNG snapshots on each state change and,
 * in video mode, every 40 ms.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;

namespace CytaVo.Instalador
{
    // Paleta por día y por noche.
    internal class Paleta
    {
        public Color Cielo1, Cielo2, Cielo3, Aura, Nube, Monte1, Monte2, Monte3, Neblina;
        public Color Titulo, Texto, Suave, Pista, Borde, Luz;
        public double NubeOp, AuraOp, NeblinaOp;

        private static Color C(string h) { return (Color)ColorConverter.ConvertFromString(h); }

        /// <summary>
        /// Pista and Borde are translucent black by day and translucent white by night, so the
        /// progress track shows against either sky.
        /// </summary>
        public static Paleta Para(bool claro)
        {
            if (claro)
                return new Paleta
                {
                    Cielo1 = C("#8DBBFF"), Cielo2 = C("#CFDCFA"), Cielo3 = C("#FFE0CB"),
                    Aura = C("#FFD39E"), AuraOp = 0.90,
                    Nube = C("#FFFFFF"), NubeOp = 0.80,
                    Monte1 = C("#B3C0EC"), Monte2 = C("#909FDB"), Monte3 = C("#6B7CC6"),
                    Neblina = C("#FFFFFF"), NeblinaOp = 0.35,
                    Titulo = C("#1D1D1F"), Texto = C("#3A3D57"), Suave = C("#5A5F80"),
                    Pista = Color.FromArgb(30, 0, 0, 0), Borde = Color.FromArgb(26, 0, 0, 0),
                    Luz = Colors.White
                };

            return new Paleta
            {
                Cielo1 = C("#060A22"), Cielo2 = C("#121A4E"), Cielo3 = C("#2A2A76"),
                Aura = C("#3D8BFF"), AuraOp = 0.42,
                Nube = C("#35418F"), NubeOp = 0.55,
                Monte1 = C("#212D74"), Monte2 = C("#151E55"), Monte3 = C("#0B1237"),
                Neblina = C("#6E86FF"), NeblinaOp = 0.14,
                Titulo = C("#F5F5F7"), Texto = C("#C4C8E2"), Suave = C("#8D93BC"),
                Pista = Color.FromArgb(38, 255, 255, 255), Borde = Color.FromArgb(28, 255, 255, 255),
                Luz = C("#A6DAFF")
            };
        }
    }

    // Un tramo de animación: cuándo empieza, cuánto dura, el valor al que va y la
    // curva con que se mueve.
    struct Tramo
    {
        public double Ini, Dur, Val;
        public IEasingFunction E;
        public Tramo(double ini, double dur, double val, IEasingFunction e)
        { Ini = ini; Dur = dur; Val = val; E = e; }
    }

    // Ventana del instalador, hecha en código.
    internal class Ventana : Window
    {
        private readonly Opciones op;
        private readonly Grid raiz = new Grid { Width = 560, Height = 360 };
        private readonly TextBlock estado;
        private readonly Button boton = new Button { Padding = new Thickness(24, 6, 24, 6), Margin = new Thickness(0, 18, 0, 0), HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// Scales the bar's inner rectangle horizontally from its left edge, where 0 is empty and 1
        /// is full.
        /// </summary>
        private readonly ScaleTransform avance = new ScaleTransform(0, 1);
        /// <summary>
        /// Holds what the button runs. Only Estado sets it, and it is null while downloading.
        /// </summary>
        private Action accion;
        /// <summary>
        /// The counter is incremented before each save, so the first snapshot is 000001.png.
        /// </summary>
        private int fotos;

        public Ventana(Opciones op)
        {
            this.op = op;
            int hora = DateTime.Now.Hour;
            // && binds tighter than ||, so "claro" always gives day and "oscuro" always gives
            // night. Any other Tema gives day from 07:00 to 18:59, so a null Tema at hour 19 gives
            // night.
            Paleta p = Paleta.Para(op.Tema == "claro" || op.Tema != "oscuro" && hora >= 7 && hora < 19);
            Title = "Instalador del Navegador CytaVo";
            Content = raiz;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The 90° angle runs the gradient top to bottom: Cielo1 at the top, Cielo2 60% down
            // and Cielo3 at the bottom.
            raiz.Background = new LinearGradientBrush(new GradientStopCollection { new GradientStop(p.Cielo1, 0), new GradientStop(p.Cielo2, 0.6), new GradientStop(p.Cielo3, 1) }, 90);
            // The glow fades from its own colour to the same colour at zero alpha, so its edge
            // blends into the sky.
            var aura = new Ellipse { Width = 320, Height = 320, Margin = new Thickness(0, -80, 0, 0), VerticalAlignment = VerticalAlignment.Top, Opacity = 0, Fill = new RadialGradientBrush(p.Aura, Color.FromArgb(0, p.Aura.R, p.Aura.G, p.Aura.B)) };
            raiz.Children.Add(aura);
            Animar(aura, OpacityProperty, new Tramo(0, 1.4, p.AuraOp, new SineEase()));
            raiz.Children.Add(new Ellipse
            {
                Width = 200, Height = 50, Margin = new Thickness(30, 35, 0, 0), HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top, Fill = B(p.Nube), Opacity = p.NubeOp
            });

            // Three ridges, furthest first, each rising a little after the one behind it.
            string[] montes = { "0,240 150,170 280,220 420,150 560,210", "0,280 120,220 260,270 400,200 560,260", "0,320 170,260 310,310 460,250 560,300" };
            Color[] tonos = { p.Monte1, p.Monte2, p.Monte3 };
            for (int i = 0; i < 3; i++)
            {
                var subida = new TranslateTransform(0, 200);
                // The two bottom corners are appended to close each ridge down to the bottom of
                // the 560×360 grid. Each ridge starts 200 px lower and rises into place.
                raiz.Children.Add(new Polygon { Points = PointCollection.Parse(montes[i] + " 560,360 0,360"), Fill = B(tonos[i]), RenderTransform = subida });
                // The ridges start after 0, 0.2 and 0.4 s and each takes 1.1 s.
                Animar(subida, TranslateTransform.YProperty, new Tramo(0.2 * i, 1.1, 0, new CubicEase { EasingMode = EasingMode.EaseOut }));
            }
            raiz.Children.Add(new Rectangle { Height = 70, VerticalAlignment = VerticalAlignment.Bottom, Fill = B(p.Neblina), Opacity = p.NeblinaOp });

            var textos = new StackPanel { Margin = new Thickness(0, 44, 0, 0), Opacity = 0 };
            // The inherited TextAlignment centres every TextBlock in the panel.
            textos.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            textos.Children.Add(new TextBlock { Text = "Navegador CytaVo " + Datos.Version, FontSize = 26, FontWeight = FontWeights.SemiBold, Foreground = B(p.Titulo) });
            textos.Children.Add(estado = new TextBlock { FontSize = 15, Margin = new Thickness(0, 12, 0, 0), Foreground = B(p.Texto) });
            textos.Children.Add(new TextBlock
            {
                Text = string.Format("Versión {0} · {1:0.00} MiB · {2} archivos", Datos.Version, Datos.Tamano / 1048576.0, Datos.Archivos),
                Margin = new Thickness(0, 4, 0, 0), Foreground = B(p.Suave)
            });
            textos.Children.Add(new Border
            {
                Width = 320, Height = 6, Margin = new Thickness(0, 16, 0, 0), Background = B(p.Pista), BorderBrush = B(p.Borde), BorderThickness = new Thickness(1),
                Child = new Rectangle { Fill = B(p.Luz), RenderTransform = avance }
            });
            textos.Children.Add(boton);
            raiz.Children.Add(textos);
            Animar(textos, OpacityProperty, new Tramo(0.6, 0.8, 1, new SineEase()));
            // accion is read at click time, so the button runs whatever Estado set last.
            boton.Click += (s, e) => accion();

            // The 64-bit check comes first, and sin64 forces that message even on 64-bit Windows.
            // Instalada must equal Datos.Version exactly to count as installed.
            if (op.Sin64 || !Environment.Is64BitOperatingSystem)
                Estado("El navegador necesita Windows de 64 bits.", "Cerrar", Close);
            else if (op.Instalada == Datos.Version)
                Estado("La versión " + Datos.Version + " ya está instalada.", "Cerrar", Close);
            else
                Estado("Listo para instalar.", "Instalar", Instalar);

            // The Animar calls subscribed earlier, so their animations begin before this handler
            // runs. The first Foto here captures the freshly rendered window.
            ContentRendered += (s, e) =>
            {
                Foto();
                if (op.Video && op.Fotos != null)
                {
                    // A 40 ms interval gives 25 snapshots per second while the window is open.
                    var reloj = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
                    reloj.Tick += (s2, e2) => Foto();
                    reloj.Start();
                }
                // Only the ready state sets accion to Instalar, so auto installs only when neither
                // blocking message was chosen.
                if (op.Auto && accion == (Action)Instalar) Instalar();
            };
        }

        private static SolidColorBrush B(Color c) { return new SolidColorBrush(c); }

        /// <summary>
        /// Turns one property's Tramos into one animation, begun once the window has rendered: from
        /// its present value the property holds until each Ini, then goes to Val by Ini+Dur along E.
        /// </summary>
        private void Animar(DependencyObject o, DependencyProperty dp, params Tramo[] tramos)
        {
            var a = new DoubleAnimationUsingKeyFrames();
            // The start value is the property's value when Animar is called, such as Opacity 0 for
            // the glow.
            double v = (double)o.GetValue(dp);
            foreach (Tramo t in tramos)
            {
                // For the glow, Tramo(0, 1.4, 0.9) gives 0 at 0 s, eased to 0.9 at 1.4 s. For the
                // third ridge it gives 200 at 0.4 s, held until then, and 0 at 1.5 s. Assigning v
                // carries each Val on as the start of the next Tramo.
                a.KeyFrames.Add(new LinearDoubleKeyFrame(v, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(t.Ini))));
                a.KeyFrames.Add(new EasingDoubleKeyFrame(v = t.Val, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(t.Ini + t.Dur)), t.E));
            }
            // Starting on ContentRendered makes the timing count from when the window first shows,
            // not from construction.
            ContentRendered += (s, e) => ((IAnimatable)o).BeginAnimation(dp, a);
        }

        /// <summary>
        /// Sets the state line and the button together; a null caption hides the button.
        /// </summary>
        private void Estado(string texto, string rotulo, Action haz)
        {
            estado.Text = texto;
            boton.Content = rotulo;
            // Hidden rather than Collapsed keeps the button's space, so the panel does not shift
            // between states.
            boton.Visibility = rotulo == null ? Visibility.Hidden : Visibility.Visible;
            accion = haz;
            // Each state change is snapshotted, which records every screen the installer reaches.
            Foto();
        }

        /// <summary>
        /// With fotos, saves a PNG of the window into that folder under the next running number;
        /// nothing before the window has rendered.
        /// </summary>
        private void Foto()
        {
            // ActualWidth is 0 before layout, so calls made from the constructor save nothing.
            if (op.Fotos == null || raiz.ActualWidth == 0) return;
            // The 560×360 size at 96 dpi matches the fixed size of raiz.
            var bmp = new RenderTargetBitmap(560, 360, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(raiz);
            var png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(bmp));
            Directory.CreateDirectory(op.Fotos);
            // D6 zero-pads the number, so the third snapshot is 000003.png. File.Create overwrites
            // a file of the same name already in the folder.
            using (FileStream f = File.Create(Path.Combine(op.Fotos, (++fotos).ToString("D6") + ".png"))) png.Save(f);
        }

        /// <summary>
        /// Downloads Opciones.Paquete to the temp folder, checks its SHA-256 against Opciones.Huella
        /// and starts it; a damaged file or any failure offers "Reintentar".
        /// </summary>
        private async void Instalar()
        {
            // The bar is reset first, because a retry starts a fresh download.
            avance.ScaleX = 0;
            // The null caption hides the button and clears accion, so nothing can start a second
            // download.
            Estado("Descargando el navegador…", null, null);
            try
            {
                // The file keeps the last segment of the URL path in the temp folder, so
                // ".../setup.exe" becomes setup.exe there. GetTempPath ends with a separator,
                // which lets plain concatenation work.
                string archivo = Path.GetTempPath() + Path.GetFileName(new Uri(op.Paquete).LocalPath);
                using (var web = new WebClient())
                {
                    // Progress is measured against Datos.Tamano and capped at 1, in case more
                    // bytes arrive than expected.
                    web.DownloadProgressChanged += (s, e) => avance.ScaleX = Math.Min(1, e.BytesReceived / (double)Datos.Tamano);
                    await web.DownloadFileTaskAsync(op.Paquete, archivo);
                }
                string huella;
                using (SHA256 sha = SHA256.Create())
                using (FileStream f = File.OpenRead(archivo))
                    huella = BitConverter.ToString(sha.ComputeHash(f)).Replace("-", "");
                if (!huella.Equals(op.Huella, StringComparison.OrdinalIgnoreCase))
                {
                    // The damaged file is deleted so a retry downloads it again rather than
                    // reusing it.
                    File.Delete(archivo);
                    Estado("La descarga está dañada.", "Reintentar", Instalar);
                    return;
                }
                Process.Start(archivo);
                // Closing the main window ends Run, and with it the process, once the package has
                // been started.
                Close();
            }
            catch (Exception ex) { Estado(ex.Message, "Reintentar", Instalar); }
        }
    }
}
