/*
 * Shows one product model in the store screen and redraws whenever the model raises OnUpdate. Init
 * can be called again to rebind the view to another model, and OnDestroy drops the subscription.
 * The buy button hands the bound model to InAppController.
 */
using System.Linq;

using Core;

using UnityEngine;
using UnityEngine.UI;

namespace Shop
{
    /// <summary>
    /// View of one in-app product in the store screen.
    /// </summary>
    public class ShopItem : MonoBehaviour
    {
        [SerializeField] private Text _nameLabel;
        [SerializeField] private Text _priceLabel;
        [SerializeField] private Text _countLabel;
        [SerializeField] private Image _icon;

        private IProductModel _model;

        public void Init(IProductModel model)
        {
            // Unsubscribing from the previous model first keeps a reused view from being redrawn
            // by two models.
            if (_model != null)
            {
                _model.OnUpdate -= UpdateView;
            }
            _model = model;
            // The model must not be null here, since it is dereferenced right away.
            _model.OnUpdate += UpdateView;
            UpdateView();
        }

        public void UpdateView()
        {
            if (_model == null)
            {
                return;
            }

            // Each view element is optional: an unassigned one fails Unity's object truth test and
            // is skipped.
            if (_nameLabel)
            {
                // The ID serves as the localization key when the model has no NameKey.
                _nameLabel.text = Localization.GetValueWithinCategory(_model.NameKey ?? _model.ID);
            }
            if (_priceLabel)
            {
                _priceLabel.text = _model.Value;
            }
            var itemModel = _model as Data.ItemModel;
            if (_countLabel && itemModel != null && itemModel.Items != null)
            {
                // Shows the total count over all item containers in the product; for example,
                // containers of 100 and 50 show 150.
                _countLabel.text = itemModel.Items.Sum(i => i.Count).ToString();
            }
            if (_icon)
            {
                _icon.sprite = _model.Image;
            }
        }

        /// <summary>
        /// Buy button.
        /// </summary>
        public void Purchase()
        {
            // Before Init runs, _model is null and is passed on unchanged.
            InAppController.Instance.Buy(_model);
        }

        private void OnDestroy()
        {
            if (_model != null)
            {
                _model.OnUpdate -= UpdateView;
            }
        }
    }
}
