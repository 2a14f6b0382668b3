/*
 * Connects a Prize_Model to a Prize_View in its constructor. The model's pending-prize and mikbox
 * events open popups on the view. The view's level-loaded event calls back into the model's
 * LevelLoaded. Nothing here removes these subscriptions.
 */
using Assets.Code.Auxiliary;

namespace Assets.Code.UI.Prize
{
    public class Prize_Controller
    {
        private Prize_Model _prizeModel;
        private Prize_View _prizeView;

        public Prize_Controller(Prize_Model model, Prize_View view)
        {
            _prizeModel = model;
            _prizeView = view;

            _prizeModel.OnMikboxReceivedEvent += HandleMikboxRecieved;
            _prizeModel.OnPendingPrizeEvent += HandlePendingPrize;
            _prizeView.OnLevelLoadedEvent += HandleLevelLoaded;
        }

        private void HandlePendingPrize()
        {
            _prizeView.ShowPrizePopup();
        }

        private void HandleLevelLoaded()
        {
            _prizeModel.LevelLoaded();
        }

        private void HandleDisable()
        {
            _prizeModel.OnDisable();
        }

        private void HandleEnable()
        {
            _prizeModel.OnEnable();
        }

        private void HandleMikboxRecieved(int count)
        {
            _prizeView.MikboxReceived(count);
        }
    }
}
