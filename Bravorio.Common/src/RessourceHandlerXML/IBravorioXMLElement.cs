namespace Bravorio.Common.RessourceHandlerXML
{
    /// <summary>
    /// An object that is written to and read from the logical XML structure of RessourceXMLHandler.
    /// </summary>
    public interface IBravorioXMLElement
    {
        void DeserializeFromRessourceXML(BravorioElementType bravorioElement);

        BravorioElementType SerializeToRessourceXML();
    }
}
