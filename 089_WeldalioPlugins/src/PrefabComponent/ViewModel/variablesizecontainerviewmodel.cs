/*
 * Owns the container's model and its LayoutChanged callback. SetConfig and SetSize write into
 * Model, and the view binds to Model.Config and rebuilds from it. After splitter drags, the view
 * invokes LayoutChanged with a layout tree read back from actual sizes.
 */
using PrefabComponent.Base;
using PrefabComponent.Model;
using System;

namespace PrefabComponent.ViewModel
{
    public class VariableSizeContainerViewModel : BaseViewModel
    {
        #region public

        public VariableSizeContainerModel Model
        {
            get
            {
                return model;
            }
            set
            {
                if (Equals(model, value))
                {
                    return;
                }

                SetProperty(ref model, value);
            }
        }

        /// <summary>
        /// A public delegate field that the view invokes with a null check, so leaving it
        /// unassigned simply drops layout reports.
        /// </summary>
        public Action<LayoutModel> LayoutChanged;

        #endregion



        /// <summary>
        /// 设置可变size的容器的配置model
        /// </summary>
        public void SetConfig(LayoutModel config) {
            this.Model.Config = config;
        }

        /// <summary>
        /// 设置graid最小的宽高、
        /// </summary>
        public void SetSize(double width, double height) {
            this.Model.MinWidth = width;
            this.Model.MinHeight = height;
        }


        #region private

        private VariableSizeContainerModel model = new VariableSizeContainerModel();

        #endregion
        

    }
}
