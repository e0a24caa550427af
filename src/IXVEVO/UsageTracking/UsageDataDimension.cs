/*
 * Names usage data dimensions; each dev_ledm_ member has a _sha1 twin, and ToString() returns each
 * lowercase name exactly as written.
 */
namespace IXVEVO.UsageTracking
{
	public enum UsageDataDimension
	{
		schema,
		dev_biid,
		dev_uuid,
		dev_serialnumber,
		dev_modelname,
		dev_fwrev,
		dev_productnumber,
		dev_ledm_productconfigdyn,
		dev_ledm_productconfigdyn_sha1,
		dev_ledm_consumableconfigdyn,
		dev_ledm_consumableconfigdyn_sha1,
		dev_ledm_productusagedyn,
		dev_ledm_productusagedyn_sha1,
		dev_ledm_productlogsdyn,
		dev_ledm_productlogsdyn_sha1,
		dev_ledm_usagedatacollectionsetting,
		dev_ledm_usagedatacollectionsetting_sha1
	}
}
