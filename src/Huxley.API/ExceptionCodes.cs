/*
 * Error codes carried by HuxleyServiceException; only one code is defined.
 */
namespace VALNEVIK.Huxley.API
{
    public enum ExceptionCodes
    {
        RepositoryItemNotDefined
    }
}
