/*
 * Registers the report services on a dependency injection container: one context shared by the
 * whole container, and a new repository instance each time one is resolved.
 */
using SOLRELIO.DFReportsCore.Interfaces;
using SOLRELIO.DFReportsCore.Repository;
using Microsoft.Extensions.DependencyInjection;

namespace SOLRELIO.DFReportsCore
{
    public static class DFReportsExtensions
    {
        public static IServiceCollection UseDFReports(this IServiceCollection services)
        {
            services.AddSingleton<IDfrContext, DfrContext>();
            services.AddTransient<IParamSocRepository, ParamSocRepository>();
            services.AddTransient<IReportRepository, ReportRepository>();

            return services;
        }
    }

}
