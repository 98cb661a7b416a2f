/*
 * Content pipeline reader that builds a LocalDictionary from the input stream. When an existing
 * instance is passed in, it returns that instance unchanged.
 */
using Microsoft.Xna.Framework.Content;

namespace ProjectOne
{
    class CustomLocalDictionary : ContentTypeReader<LocalDictionary>
    {
        protected override LocalDictionary Read(ContentReader input, LocalDictionary existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new LocalDictionary(input);
            }

            return existingInstance;
        }
    }
}
