/*
 * Integer size limit scoped through Switcher: a SizeLimitSwitcher pushes a holder onto the current
 * thread's stack on construction and pops it on dispose. A holder built without an argument holds
 * -1.
 */
namespace LightLDAP.Common
{
    public class SizeLimitHolder
    {
        public SizeLimitHolder()
        {
            SizeLimit = -1;
        }

        public SizeLimitHolder(int sizeLimit)
        {
            SizeLimit = sizeLimit;
        }

        public int SizeLimit { get; set; }
    }

    public class SizeLimitSwitcher : Switcher<SizeLimitHolder, SizeLimitHolder>
    {
        public SizeLimitSwitcher(SizeLimitHolder objectToSwitchTo)
            : base(objectToSwitchTo)
        {
        }

        public SizeLimitSwitcher(int value)
            : this(new SizeLimitHolder(value))
        {
        }
    }
}
