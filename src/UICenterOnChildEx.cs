/*
 * The character list's centring (CharaSelector): NGUI's UICenterOnChild, whose onFinished tells
 * when the list has settled on an item and whose Recenter centres the item nearest the middle.
 */
public class UICenterOnChildEx : UICenterOnChild
{
}
