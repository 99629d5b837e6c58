/*
 * Extends the shared order-data service with a lookup of orthodontic labs for the current session.
 * The lookup passes the session id and the lab identifier to the FenteVex repository and returns
 * its select-list result.
 */
using System;
using System.Threading.Tasks;
using Evvovik.PortalClient.DataService.Repository.Interface;
using Evvovik.PortalClient.DataService.RuntimeData;
using Evvovik.PortalClient.Domain.Exceptions;
using Evvovik.PortalClient.Domain.Model.Results;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;
using Evvovik.PortalClient.FenteVex.Repository;

namespace Evvovik.PortalClient.FenteVex
{
    public class CerecConnectOrderData : Evvovik.PortalClient.DataService.RuntimeData.CerecConnectOrderData, Evvovik.PortalClient.Domain.RuntimeData.Interface.ICerecConnectOrderData
    {
        /// <summary>
        /// Kept alongside the base class's copy so this class can reach the concrete repository
        /// method below.
        /// </summary>
        private readonly ICerecConnectOrderRepository repository;
        private readonly IRuntimeData runtimeData;

        public CerecConnectOrderData(ICerecConnectOrderRepository cerecConnectOrderRepository, IRuntimeData runtimeData)
            : base(cerecConnectOrderRepository, runtimeData)
        {
            this.repository = cerecConnectOrderRepository;
            this.runtimeData = runtimeData;
        }

        public virtual async Task<GetFavoriteLabsSelectListResult> GetOrthoLabsSelectListAsync(string labIdentifier)
        {
            // Validate runtimeData
            if (this.runtimeData.SessionId.Equals(Guid.Empty))
            {
                // An empty session id means there is no session. This check runs first, so it
                // decides the exception when both checks fail.
                throw new SessionException(string.Empty);
            }

            // Validate repository
            if (this.repository == null)
            {
                throw new RepositoryException("cerecconnect");
            }

            // The method exists only on the concrete FenteVex repository, so any other
            // implementation of the interface fails this cast with InvalidCastException.
            return await ((CerecConnectOrderRepository)this.repository).GetOrthoLabsSelectListAsync(this.runtimeData.SessionId, labIdentifier);
        }
    }
}
