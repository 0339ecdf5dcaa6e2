/*
 * Gives a property editor a drop-down of animation names when the edited object is an
 * AnimatedDynamicActor. Otherwise it falls back to the base string editing.
 */
using System.ComponentModel;

namespace Bespoke.Games.Framework
{
    public class AnimationTypeConverter : StringConverter
    {

        #region StringConverter Overrides

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            AnimatedDynamicActor actor = context.Instance as AnimatedDynamicActor;
            if (actor != null)
            {
                return true;
            }
            else
            {
                return base.GetPropertiesSupported(context);
            }
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            AnimatedDynamicActor actor = context.Instance as AnimatedDynamicActor;
            if (actor != null)
            {
                // The names are read from the actor's Animations each time the standard values are
                // requested.
                return new StandardValuesCollection(actor.Animations);
            }
            else
            {
                return base.GetStandardValues(context);
            }
        }

        #endregion
    }
}
