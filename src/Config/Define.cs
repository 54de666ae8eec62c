/*
 * Names the banks and setting items that MainForm's settings table and every DataBase call use to
 * locate a value; the second group gives existing banks another name.
 */
namespace Config
{
    // バンク: DataBase・Test の名前と uart の名前は同じバンクを指す
    public enum e_bank
    {
        BLOCK_BANK_A,
        BLOCK_BANK_B,
        BLOCK_BANK_C,
        BLOCK_BANK_D,
        BLOCK_TEST,

        /// <summary>
        /// Each alias shares its bank's value, so INHOUSE is BLOCK_BANK_A (0) and RAM is BLOCK_TEST
        /// (4); the two names are interchangeable everywhere.
        /// </summary>
        INHOUSE = BLOCK_BANK_A,
        USER = BLOCK_BANK_B,
        EEPROM = BLOCK_BANK_C,
        COMMON_PARA = BLOCK_BANK_D,
        RAM = BLOCK_TEST
    }

    // 設定項目
    public enum e_item
    {
        IT_PS_KEY,
        IT_LINK_KEY,
        IT_CHANNEL,
        IT_BAND,
        IT_QT_LAT,
        IT_TraffipEvt,
        IT_SpeakerMute,
        IT_SPK_VOLUME,
        IT_VOX_Level,
        IT_VoxFuncEnb,
        IT_PermanentPairEnb
    }
}
