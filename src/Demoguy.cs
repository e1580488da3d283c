/*
 * A Worker whose action-finish handling adds a delayed blast for small and big demolition targets.
 * For these it plays the Blow animation and marks the object dead. A coroutine then places an
 * explosion prefab at the object after 0.8 s, and after 0.2 s more completes the base action,
 * revives the object and plays the blow sound. Other targets, including DemoPit and DemoTNT,
 * finish at once.
 */
using UnityEngine;
using System.Collections;


public class Demoguy : Worker {
    public UnityEngine.Object BigExplosionPrefab;
    public UnityEngine.Object SmallExplosionPrefab;
    private GameObject m_Explosion;
    private ObjectBase m_ExplodingObject;
    private bool m_isBig;
    
    protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake, so this is the type the worker keeps.
        m_HumanResourceType = HumanResourceType.Demoguy;
    }

    public override void OnActionFinished(ObjectBase obj)
    {
        string balanceid = obj.ObjectLevelObject.BalanceIDBase;
        // Exact IDs are checked first and the rest are substring tests, so an ID such as
        // DemoSmall2 takes the small branch.
        if (balanceid == "DemoPit" || balanceid == "DemoTNT") {
            base.OnActionFinished(obj);
        } else if (balanceid.Contains("DemoSmall")) {
            m_isBig = false;
            // The coroutine reads m_isBig and m_ExplodingObject when it resumes, not when it
            // starts.
            m_ExplodingObject = obj;
            StartCoroutine(AfterActionFinished());
            setAnimation("Blow");
            // Marked dead during the blast; the coroutine makes it alive again after the base
            // handling.
            obj.makeDead();
        } else if (balanceid.Contains("DemoBig")) {
            m_isBig = true;
            m_ExplodingObject = obj;
            StartCoroutine(AfterActionFinished());
            setAnimation("Blow");
            obj.makeDead();
        } else {
            base.OnActionFinished(obj);
        }
    }

    public IEnumerator AfterActionFinished()
    {
        // The explosion appears 0.8 s after Blow starts, and the base finish comes 1 s after.
        yield return new WaitForSeconds(0.8f);
        
        if (m_isBig) {
            if (BigExplosionPrefab != null) {
                m_Explosion = Instantiate(BigExplosionPrefab) as GameObject;
            }
        } else {
            if (SmallExplosionPrefab != null) {
                m_Explosion = Instantiate(SmallExplosionPrefab) as GameObject;
            }
        }
        
        // With no matching prefab this moves the explosion from an earlier blast, if there is one.
        if (m_Explosion != null) {
            m_Explosion.transform.position = m_ExplodingObject.transform.position;
        }
        
        yield return new WaitForSeconds(0.2f);
        
        base.OnActionFinished(m_ExplodingObject);
        m_ExplodingObject.makeAlive();
        
        Singleton<AudioManager>.Instance.PlayFX("g_tnt_blow", m_ExplodingObject.transform);
    }
}
