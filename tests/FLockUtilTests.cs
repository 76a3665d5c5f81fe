/*
 * Checks FLockUtil's card calls against the file FLock.card, which the library treats as the card
 * lying on the encoder. A blank card is laid down before every test, and tests delete or replace
 * the file to model a missing or different card. WriteGuest and ReadGuest wrap the long Write_Card
 * and Read_Card parameter lists with fixed values. Each test then checks the returned code, and
 * where data was read, compares it with what was written. The electronic-key tests use Send_Key
 * and Delete_Key without the card file.
 */
using System.IO;
using System.Linq;
using System.Text;
using Demo;
using Xunit;

//One class, so that the tests, which share the card file FLock.card, run one after another.
public class FLockUtilTests
{
    const string Card = "FLock.card";
    const int Port = 1, Usb = 2, Sector = 1;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from an empty card file. A
    /// test that needs card data must write it itself.
    /// </summary>
    public FLockUtilTests()
    {
        File.WriteAllBytes(Card, new byte[0]);      //a blank card lies on the encoder
    }

    /// <summary>
    /// Output buffers for the library's text fields have capacity 64.
    /// </summary>
    static StringBuilder Field() => new StringBuilder(64);

    /// <summary>
    /// Writes card number 42, sets all three flags to 1, and writes fixed door, suite and time
    /// values. ReadGuest must return these in the same order.
    /// </summary>
    static int WriteGuest(string hotelPwd) =>
        FLockUtil.Write_Card(Port, Usb, Sector, hotelPwd, 42, 1, 1, 1, "202612121200", "0808", "f1", "f2", "0808,0809", "202612111200", "202612121200");

    /// <summary>
    /// numbers holds cardNo, guestIdx, isMoreLock and canOpenDoubleLock, and texts holds the seven
    /// string outputs in Read_Card's order. The readerType parameter lets a test pass a reader type
    /// other than USB (2).
    /// </summary>
    static int ReadGuest(string hotelPwd, out int[] numbers, out string[] texts, int readerType = Usb)
    {
        int cardNo = 0, guestIdx = 0, isMoreLock = 0, canOpenDoubleLock = 0;
        StringBuilder[] t = Enumerable.Range(0, 7).Select(_ => Field()).ToArray();
        int rc = FLockUtil.Read_Card(Port, readerType, Sector, hotelPwd, ref cardNo, ref guestIdx, ref isMoreLock, ref canOpenDoubleLock,
                                     t[0], t[1], t[2], t[3], t[4], t[5], t[6]);
        numbers = new[] { cardNo, guestIdx, isMoreLock, canOpenDoubleLock };
        texts = t.Select(s => s.ToString()).ToArray();
        return rc;
    }

    [Fact]
    public void GuestCardWrittenIsReadBackWithAllValues()
    {
        Assert.Equal(FLockUtil.NO_ERROR, WriteGuest("pwd"));
        Assert.Equal(FLockUtil.NO_ERROR, ReadGuest("pwd", out int[] numbers, out string[] texts));
        Assert.Equal(new[] { 42, 1, 1, 1 }, numbers);
        Assert.Equal(new[] { "202612121200", "0808", "f1", "f2", "0808,0809", "202612111200", "202612121200" }, texts);
    }

    [Fact]
    public void DisabledCardHoldsNoGuestData()
    {
        // The write result is not asserted here. The test only checks that a disabled card no
        // longer reads as a guest card.
        WriteGuest("pwd");
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Disabled_Card(Port, Usb, Sector, "pwd"));
        Assert.Equal(FLockUtil.NOT_GUEST_CARD, ReadGuest("pwd", out _, out _));
    }

    [Fact]
    public void GuestCardRefusesAnotherHotelPassword()
    {
        // Read, write and disable with a wrong password all return HOTEL_PWD_ERROR. None of them
        // change the card, so the original password still reads card 42.
        WriteGuest("pwd");
        Assert.Equal(FLockUtil.HOTEL_PWD_ERROR, ReadGuest("other", out _, out _));
        Assert.Equal(FLockUtil.HOTEL_PWD_ERROR, WriteGuest("other"));
        Assert.Equal(FLockUtil.HOTEL_PWD_ERROR, FLockUtil.Disabled_Card(Port, Usb, Sector, "other"));
        Assert.Equal(FLockUtil.NO_ERROR, ReadGuest("pwd", out int[] numbers, out _));
        Assert.Equal(42, numbers[0]);
    }

    [Fact]
    public void BadReaderTypeAndNoCardAreErrors()
    {
        // Reader types 3 and 0 fail with PORT_ERROR while a card is present. Once the card file is
        // removed, a valid USB reader reports NO_CARD_ERROR instead.
        Assert.Equal(FLockUtil.PORT_ERROR, ReadGuest("pwd", out _, out _, readerType: 3));
        Assert.Equal(FLockUtil.PORT_ERROR, FLockUtil.Read_Snr(Port, 0, Field()));
        Assert.Equal(FLockUtil.PORT_ERROR, FLockUtil.Reader_Alarm(Port, 3, 1));
        File.Delete(Card);
        Assert.Equal(FLockUtil.NO_CARD_ERROR, ReadGuest("pwd", out _, out _));
        Assert.Equal(FLockUtil.NO_CARD_ERROR, FLockUtil.Read_Snr(Port, Usb, Field()));
    }

    [Fact]
    public void ReaderAlarmSounds()
    {
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Reader_Alarm(Port, Usb, 2));
    }

    [Fact]
    public void PowerSwitchCardWrittenIsReadBackWithItsPassword()
    {
        StringBuilder door = Field(), end = Field();
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Write_PowerSwitch(Port, Usb, Sector, "ps", "0808", "202612121200"));
        // A wrong password on a power-switch card gives READ_CARD_ERROR, unlike guest and block
        // reads, which give HOTEL_PWD_ERROR.
        Assert.Equal(FLockUtil.READ_CARD_ERROR, FLockUtil.Read_PowerSwitch(Port, Usb, Sector, "other", door, end));
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Read_PowerSwitch(Port, Usb, Sector, "ps", door, end));
        Assert.Equal(("0808", "202612121200"), (door.ToString(), end.ToString()));
    }

    [Fact]
    public void ManagementCardBlockWrittenIsReadBackWithItsPassword()
    {
        StringBuilder data = Field();
        // Writes block 2 of sector 3 under its own password, and the read returns the same
        // 32-character hex string.
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Write_Block(Port, Usb, 3, 2, "mg", "00112233445566778899AABBCCDDEEFF"));
        Assert.Equal(FLockUtil.HOTEL_PWD_ERROR, FLockUtil.Read_Block(Port, Usb, 3, 2, "other", data));
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Read_Block(Port, Usb, 3, 2, "mg", data));
        Assert.Equal("00112233445566778899AABBCCDDEEFF", data.ToString());
    }

    [Fact]
    public void SerialNumberIsTheCardsOwn()
    {
        StringBuilder first = Field(), again = Field(), other = Field();
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Read_Snr(Port, Usb, first));
        FLockUtil.Read_Snr(Port, Usb, again);
        // Moving with overwrite swaps in a new blank card. It must report a serial different from
        // the first card's, although both started empty.
        File.WriteAllBytes("other.card", new byte[0]);
        File.Move("other.card", Card, true);        //another card is put down
        FLockUtil.Read_Snr(Port, Usb, other);
        // A serial is exactly eight uppercase hex digits, and reading the same card twice gives
        // the same serial.
        Assert.Matches("^[0-9A-F]{8}$", first.ToString());
        Assert.Equal(first.ToString(), again.ToString());
        Assert.NotEqual(first.ToString(), other.ToString());
    }

    [Fact]
    public void SerialNumberNeverGoesBack()
    {
        int first = FLockUtil.SerialNo_FromNow();
        Assert.True(first > 0);
        Assert.True(FLockUtil.SerialNo_FromNow() >= first);
    }

    [Fact]
    public void ElectronicKeyIsSent()
    {
        int keyId;
        // The key is sent with hotel credentials, a device, a phone number, a note and a begin and
        // end time. On success the new key id comes back through the out parameter.
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Send_Key("hotel", "secret", "BLE1", "13800000000", "sent", "202612111200", "202612121200", out keyId));
        Assert.True(keyId > 0);
    }

    [Fact]
    public void ElectronicKeyIsDeletedOnce()
    {
        FLockUtil.Send_Key("hotel", "secret", "BLE1", "13800000000", "deleted", "202612111200", "202612121200", out int keyId);
        Assert.Equal(FLockUtil.NO_ERROR, FLockUtil.Delete_Key("hotel", "secret", keyId));
        // Deleting an id that was already deleted returns -44 instead of NO_ERROR.
        Assert.Equal(-44, FLockUtil.Delete_Key("hotel", "secret", keyId));
    }
}
