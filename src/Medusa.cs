using UnityEngine;

public class Medusa : MonoBehaviour
{
    bool _isStung;

    /// <summary>
    /// Only the first sting costs a life; the tail may stay in the trigger for many steps.
    /// </summary>
    public void Damage()
    {
        if (!_isStung)
        {
            _isStung = true;
            FindObjectOfType<Head>().DamageEffect();
            FindObjectOfType<MainLogic>().Mistake();
        }
    }
}
