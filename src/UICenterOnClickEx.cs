/*
 * A character item that centres itself when clicked (NGUI's UICenterOnClick); CharaItemView also
 * calls OnClick itself to centre the selected item.
 */
public class UICenterOnClickEx : UICenterOnClick
{
}
