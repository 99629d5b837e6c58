/*
 * Extends the order repository contract with one asynchronous lookup that returns a receivers
 * select list for a given session and lab identifier.
 */
#region

using System;
using System.Threading.Tasks;
using Evvovik.PortalClient.DataService;
using Evvovik.PortalClient.DataService.Repository.Interface;
using Evvovik.PortalClient.Domain.Model.Results;

#endregion

namespace Evvovik.PortalClient.FenteVex.Repository.Interfaces
{
    public interface IOrthoOrderRepository : ICerecConnectOrderRepository
    {
        Task<GetFavoriteReceiversSelectListResult> GetOrthoLabsSelectListAsync(Guid sessionId, string labIdentifier);
    }
}
