/*
 * Checks DataBase without a port: words written by WriteItem read back unchanged, stored bytes
 * land at set offsets of the private bank arrays, a fresh buffer reads as the default words, and
 * SaveFile writes both banks as "offset,hex" lines. Private fields are reached by reflection, so
 * renaming FlashBlockA, FlashBlockB or FileName breaks these tests only when they run.
 */
using System;
using System.IO;
using System.Reflection;
using Config;
using Xunit;

public class DataBaseTests
{
    /// <summary>
    /// Returns the field's array reference; the layout test takes it before writing and relies on
    /// WriteItem changing that same array.
    /// </summary>
    static string[] Flash(DataBase database, string name)
    {
        return (string[])typeof(DataBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(database);
    }

    [Theory]
    [InlineData(e_item.IT_PS_KEY, e_bank.BLOCK_BANK_A, 1, "未設定")]
    [InlineData(e_item.IT_PS_KEY, e_bank.BLOCK_BANK_A, 1, "200")]
    [InlineData(e_item.IT_LINK_KEY, e_bank.BLOCK_BANK_A, 1, "無し")]
    [InlineData(e_item.IT_LINK_KEY, e_bank.BLOCK_BANK_A, 1, "7")]
    [InlineData(e_item.IT_CHANNEL, e_bank.BLOCK_BANK_B, 1, "16")]
    [InlineData(e_item.IT_BAND, e_bank.BLOCK_BANK_B, 1, "1")]
    [InlineData(e_item.IT_QT_LAT, e_bank.BLOCK_BANK_A, 2, "10秒")]
    [InlineData(e_item.IT_TraffipEvt, e_bank.BLOCK_BANK_A, 1, "中継通話切替")]
    [InlineData(e_item.IT_SpeakerMute, e_bank.BLOCK_BANK_A, 1, "設定")]
    [InlineData(e_item.IT_SPK_VOLUME, e_bank.BLOCK_BANK_A, 1, "12")]
    [InlineData(e_item.IT_VOX_Level, e_bank.BLOCK_BANK_A, 1, "高")]
    [InlineData(e_item.IT_VoxFuncEnb, e_bank.BLOCK_BANK_A, 1, "TRUE")]
    [InlineData(e_item.IT_PermanentPairEnb, e_bank.BLOCK_BANK_A, 1, "設定")]
    public void WhatWriteItemStoresReadsBackTheSame(e_item item, e_bank bank, int length, string value)
    {
        DataBase database = new DataBase();

        // Each case writes at offset 1 and reads back with the row's length, matching MainForm's
        // table for that item.
        database.WriteItem(item, bank, 1, value);

        Assert.Equal(value, database.ReadItem(item, bank, 1, length));
    }

    [Fact]
    public void StoredBytesFollowTheUnitsLayout()
    {
        DataBase database = new DataBase();
        string[] bankA = Flash(database, "FlashBlockA");
        string[] bankB = Flash(database, "FlashBlockB");

        // Offsets differ from MainForm's table on purpose, checking that WriteItem uses the
        // address it is given.
        database.WriteItem(e_item.IT_QT_LAT, e_bank.BLOCK_BANK_A, 10, "5秒");
        database.WriteItem(e_item.IT_PS_KEY, e_bank.BLOCK_BANK_A, 12, "未設定");
        database.WriteItem(e_item.IT_CHANNEL, e_bank.BLOCK_BANK_B, 0, "5");
        database.WriteItem(e_item.IT_BAND, e_bank.BLOCK_BANK_B, 1, "3");

        // The two-byte QT_LAT value fills offsets 10 and 11 and leaves 12 to the PS key, whose 未設定
        // is expected as 00.
        Assert.Equal(new[] { "E8", "03", "00" }, new[] { bankA[10], bankA[11], bankA[12] });
        Assert.Equal(new[] { "04", "02", "FF", "FA" }, new[] { bankB[0], bankB[1], bankB[2], bankB[3] }); // FA = ~(04 + 02 + FF)
    }

    [Fact]
    public void ErasedBytesReadAsTheDefaultWords()
    {
        DataBase database = new DataBase();

        // Nothing is written, so these read a new buffer; every expected word is index 0 of its
        // choice list except TraffipEvt's, which is last.
        Assert.Equal("未使用", database.ReadItem(e_item.IT_QT_LAT, e_bank.BLOCK_BANK_A, 0, 2));
        Assert.Equal("未使用", database.ReadItem(e_item.IT_TraffipEvt, e_bank.BLOCK_BANK_A, 0, 1));
        Assert.Equal("解除", database.ReadItem(e_item.IT_SpeakerMute, e_bank.BLOCK_BANK_A, 0, 1));
        Assert.Equal("低", database.ReadItem(e_item.IT_VOX_Level, e_bank.BLOCK_BANK_A, 0, 1));
        Assert.Equal("FALSE", database.ReadItem(e_item.IT_VoxFuncEnb, e_bank.BLOCK_BANK_A, 0, 1));
        Assert.Equal("解除", database.ReadItem(e_item.IT_PermanentPairEnb, e_bank.BLOCK_BANK_A, 0, 1));
    }

    [Fact]
    public void SaveFileWritesBankAThenBankBAsShiftJisCsv()
    {
        DataBase database = new DataBase();
        string path = Path.GetTempFileName();

        // Points SaveFile at the temporary file.
        typeof(DataBase).GetField("FileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(database, path);
        database.WriteItem(e_item.IT_PS_KEY, e_bank.BLOCK_BANK_A, 79, "171");
        database.WriteItem(e_item.IT_BAND, e_bank.BLOCK_BANK_B, 1, "9");
        database.SaveFile();

        string[] lines = File.ReadAllLines(path, System.Text.Encoding.GetEncoding("shift-jis"));
        File.Delete(path);
        Assert.Equal(84, lines.Length);
        Assert.Equal(new[] { "0,FF", "79,AB", "0,00", "1,08", "3,F8" }, new[] { lines[0], lines[79], lines[80], lines[81], lines[83] });
    }
}
