/*
 * Holds compile-time constants for one installer package: a version, a download address, a hex
 * digest string, a size and a count.
 */
namespace CytaVo.Instalador
{
    // Datos del paquete del instalador.
    internal static class Datos
    {
        public const string Version = "0.1.33";
        public const string Url = "https://descargas.example/navegador/NavegadorCytaVoSetup-completo-0.1.33.exe";
        /// <summary>
        /// Sixty-four hexadecimal characters, the length of a SHA-256 digest written in hex.
        /// </summary>
        public const string Huella = "54b737af57b29ae37b2169cd1778e315be62d8ce5120536ef3c3f653eeab5c49";
        public const long Tamano = 14652982L;
        public const int Archivos = 45;
    }
}
