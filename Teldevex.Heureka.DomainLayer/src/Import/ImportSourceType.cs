/*
 * Kinds of import source, numbered explicitly, with Undefined as zero.
 */
namespace Teldevex.Heureka.DomainLayer.Import
{
	public enum ImportSourceType {
		Undefined=0, 
		TAX=1, 
		IPAK=2, 
		KNN=3, 
		Manual=4, 
		HeurekaInvApp=5, 
		StandRegister=6, 
		TreeListFile=7,
		SiSStandard=8
	}
}
