/*
 * Tests pin down how Opciones.Leer parses installer arguments and that Datos agrees with itself.
 */
using Xunit;

namespace CytaVo.Instalador
{
    public class Pruebas
    {
        [Fact]
        public void LeerSigueLasReglasDeSusComentarios()
        {
            // Any prefix or letter case is accepted, quotes are stripped, and a flag counts as set
            // even when given as =no.
            Opciones o = Opciones.Leer(new[] { "--Tema=oscuro", "/FOTOS=\"C:\\f\"", "-AUTO", "sin64=no", "video", "huella=x", "instalada=0.1.1", "instalada=0.1.33", "prueba=uno" });
            Assert.Equal("oscuro", o.Tema);
            Assert.Equal("C:\\f", o.Fotos);
            Assert.Equal("0.1.33", o.Instalada);
            Assert.Equal("uno", o.Prueba);
            Assert.True(o.Auto && o.Sin64 && o.Video);
            // A huella argument does not override Datos.Huella.
            Assert.Equal(Datos.Huella, o.Huella);
            Assert.Equal("", Opciones.Leer(new[] { "tema" }).Tema);
        }

        [Fact]
        public void LosDatosDelPaqueteConcuerdan()
        {
            // The download URL must name Datos.Version.
            Assert.EndsWith("-" + Datos.Version + ".exe", Datos.Url);
        }
    }
}
