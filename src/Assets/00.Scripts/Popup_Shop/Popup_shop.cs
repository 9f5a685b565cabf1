public class Popup_shop : Popup_Base
{
    public bool goToLeafshop;
    public bool isUpdate;
}
