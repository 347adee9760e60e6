/*
 * Thirteen generated-template layouts, each with an explicit value from 0 to 12. No converter
 * attribute is applied, so members are numbered rather than named by default.
 */
namespace PhotoBooth.Base.Models.Template
{
    public enum GenTemplateType
    {
        TopStripe = 0,
        BottomStripe = 1,
        NoStripe = 2,
        LargeScreen =3,
        SmallScreen =4,
        HolidayTopStripe = 5,
        HolidayBottomStripe=6,
        MonsterBashTop =7,
        MonsterBashBottom = 8,
        AHBottomOnly = 9,
        AHFull = 10,
        AHTopOnly = 11,
        AHSmallScreen=12
    }
}
