/*
 * Parses command-line switches into an Opciones, then lets one instance per mutex name show the
 * Ventana under a WPF Application and returns that application's exit code. A second launch that
 * finds the same mutex already created returns 0 at once and shows nothing.
 */
using System;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CytaVo.Instalador
{
    internal class Opciones
    {
        /// <summary>
        /// Leer never sets Paquete or Huella, so they always keep the Datos values.
        /// </summary>
        public string Paquete = Datos.Url;
        public string Huella = Datos.Huella;
        public string Prueba;
        public string Tema;
        public string Fotos;
        public string Instalada;
        public bool Auto;
        public bool Sin64;
        public bool Video;

        /// <summary>
        /// Each argument is split at its first '='. The key is the part before it, stripped of
        /// leading '-' and '/' and lower-cased, and the value is the rest with surrounding quotes
        /// trimmed. For example, "--Tema=\"oscuro\"" gives key "tema" and value "oscuro". Unknown
        /// keys are ignored, a repeated key keeps its last value, and the flag switches turn on
        /// whatever value follows them.
        /// </summary>
        public static Opciones Leer(string[] args)
        {
            Opciones o = new Opciones();
            foreach (string a in args)
            {
                int i = a.IndexOf('=');
                string clave = (i > 0 ? a.Substring(0, i) : a).TrimStart('-', '/').ToLowerInvariant();
                string valor = i > 0 ? a.Substring(i + 1).Trim('"') : "";
                switch (clave)
                {
                    case "tema": o.Tema = valor; break;
                    case "fotos": o.Fotos = valor; break;
                    case "instalada": o.Instalada = valor; break;
                    case "auto": o.Auto = true; break;
                    case "sin64": o.Sin64 = true; break;
                    case "video": o.Video = true; break;
                    case "prueba": o.Prueba = valor; break;
                }
            }
            return o;
        }
    }

    internal static class Programa
    {
        [STAThread]
        static int Main(string[] args)
        {
            Opciones op = Opciones.Leer(args);

            bool nuevo;
            // A prueba run uses its own mutex name, so a test instance and a normal one do not
            // block each other. The using keeps the mutex alive until Run returns.
            using (Mutex uno = new Mutex(true, "CytaVo.Navegador.Instalador" + (op.Prueba != null ? ".prueba" : ""), out nuevo))
            {
                if (!nuevo) return 0;

                Application app = new Application();
                // Closing the Ventana ends Run, which returns the exit code of Main.
                app.ShutdownMode = ShutdownMode.OnMainWindowClose;
                return app.Run(new Ventana(op));
            }
        }
    }
}
