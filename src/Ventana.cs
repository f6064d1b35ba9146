using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CytaVo.Instalador
{
    // Paleta por día y por noche.
    internal class Paleta
    {
        public Color Cielo1, Cielo2, Cielo3, Aura, Nube, Monte1, Monte2, Monte3, Neblina;
        /// <summary>
        /// Pista and Borde are translucent: by day black at alpha 30 and 26 of 255 (about 12% and
        /// 10%), by night white at 38 and 28.
        /// </summary>
        public Color Titulo, Texto, Suave, Pista, Borde, Luz;
        public double NubeOp, AuraOp, NeblinaOp;

        /// <summary>
        /// Parses text such as "#RRGGBB"; a malformed string throws.
        /// </summary>
        private static Color C(string h) { return (Color)ColorConverter.ConvertFromString(h); }

        /// <summary>
        /// True returns the day palette, false the night one; both set every field.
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

            // Night has the same fields with a dimmer aura and mist: 0.42 and 0.14 against 0.90
            // and 0.35 by day.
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
}
