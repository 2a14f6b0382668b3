using Assets.Code.Auxiliary;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Util_Tests
    {
        [Fact]
        public void Login_hash_is_lower_case_sha256_of_key_and_password_with_final_letters_fixed()
        {
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Util.Crypto.GetSHA256HashString("abc"));
            Assert.Equal(Util.Crypto.GetSHA256HashString("key" + "שלומ"), Util.Crypto.GetSHA256HashString("key" + Util.Text.FixHebrewCharacters("שלום")));
        }

        [Fact]
        public void Hex_colours_read_with_or_without_a_hash()
        {
            Assert.Equal(new Color32(0xFF, 0xCE, 0x00, 0xFF), (Color32)Util.Colors.HexToColor("FFCE00"));
            Assert.Equal(Util.Colors.HexToColor("FFCE00"), Util.Colors.HexToColor("#FFCE00"));
        }
    }
}
