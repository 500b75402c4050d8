/*
 * One rating list row: rateType says what obj holds, and size and pos hold its scroll layout.
 */
namespace GachaData
{


internal class GachaRatingListItemData
{
    internal RateType rateType;
    internal object obj;

    internal int size;
    internal float pos;

    internal GachaRatingListItemData(RateType rateType, object obj)
    {
        this.rateType = rateType;
        this.obj = obj;
    }
}

}
