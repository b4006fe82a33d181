/*
 * Checks that CzyWaznaLicencja returns false, without throwing, for the demo NIP and for a key the
 * licence server does not know.
 */
using Xunit;

namespace zenrilor.dodatki.nexo.Tests
{
    public class LicencjaTests
    {
        [Fact]
        public void CzyWaznaLicencja_odmawia_demo_i_klucza_ktorego_serwer_licencji_nie_zna()
        {
            Assert.False(UstawieniaGlobalne.CzyWaznaLicencja("demo"));

            // PodanyKlucz is static, so this key stays set for any later code in the process.
            UstawieniaGlobalne.PodanyKlucz = "ABCD-1234-EFGH";
            Assert.False(UstawieniaGlobalne.CzyWaznaLicencja("1234563218"));
        }
    }
}
