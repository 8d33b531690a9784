/*
 * Submits an edit session's changes with the plugin's stored credentials, through the given
 * operation service or, when none is passed, PluginContext.Operations.
 */
using Resto.Front.Api;
using Resto.Front.Api.Editors;

namespace Plugin.AlroTra.App.Extensions
{
    public static class EditSessionExtensions
    {
        public static ISubmittedEntities SubmitChanges(this IEditSession editSession, IOperationService operationService = null)
        {
            var service = operationService ?? PluginContext.Operations;

            return service.SubmitChanges(PluginContext.Credentials, editSession);
        }
    }
}
