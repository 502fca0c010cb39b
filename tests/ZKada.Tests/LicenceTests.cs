/*
 * Tests for licence subscription, machine-identity matching and saving the surveyor's activity
 * details. The save test writes to the user's application-data folder and deletes that folder
 * afterwards, whether or not the asserts pass.
 */
using System;
using System.IO;
using JalveBex;
using Xunit;

namespace ZKada.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void SubscribeRefusesACodeThatIsNotOneAndTheLicenceStaysInactive()
        {
            // Starting unlicensed makes the licence begin inactive, so the refusal can be seen.
            TestHost.Start(licensed: false);
            MyCommands.AppLicense.Subscribe("ne prenumeratos kodas");
            Assert.False(MyCommands.AppLicense.IsActive);
            Assert.Contains(Modals.Texts, t => t.Contains("prenumeratos"));
        }

        [Fact]
        public void MachineIdMatchesOnThreeOfFiveParts()
        {
            var machine = new MachineID("bb", "hdd", "cpu", "uuid", "mac");
            // bb, hdd and cpu match, giving three of five parts, which counts as the same machine;
            // with only two matching it does not.
            Assert.True(machine.IsEqual(new MachineID("bb|hdd|cpu|kitas|kitas")));
            Assert.False(machine.IsEqual(new MachineID("bb|hdd|kitas|kitas|kitas")));
        }

        [Fact]
        public void ActivityDetailsSavedAndOpenedAgainGiveTheSameBuyer()
        {
            TestHost.Start();
            var details = new ActivityDetails { Pavadinimas = "UAB Matininkai", Kodas = "123456789", Adresas = "Gedimino pr. 1, Vilnius", ElPastas = "info@example.lt", Telefonas = "+37060000000", YraImone = true };
            details.Specialistai.Add(new ActivityDetails.Specialistas { Pareigos = "matininkas", VardasPavarde = "Jonas Jonaitis", KvalPazNr = "M-123" });
            // This is the folder that is removed afterwards, so saved details do not carry over
            // into other tests.
            string failas = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZKada");
            try
            {
                details.Save();
                // A fresh instance is expected to load what Save wrote.
                var opened = new ActivityDetails();
                Assert.Equal(details.GetFileName(), opened.GetFileName());
                Assert.Equal("Jonas Jonaitis", opened.Get1SpecialistoVardasPavarde());
                BuyerData a = new BuyerData(), b = new BuyerData();
                details.SetBuyerData(ref a);
                opened.SetBuyerData(ref b);
                // Buyer data filled from the saved and the reloaded details must be equal as
                // values.
                Assert.Equal(a, b);
                Assert.Equal("UAB Matininkai", b.Pavadinimas);
            }
            finally
            {
                Directory.Delete(failas, true);
            }
        }
    }
}
