/*
 * Abstract base for installer input fields. It keeps the field info for subclasses, and each
 * subclass renders its own argument string.
 */
using Telerik.CommonInstaller.DataModels.Installation;

namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    public abstract class Field : IField
    {
        public Field(InputFieldInfo fieldInfo)
        {
            this.FieldInfo = fieldInfo;
        }

        protected InputFieldInfo FieldInfo { get; private set; }

        public abstract string GetArguments();
    }
}
