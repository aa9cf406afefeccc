/*
 * Just before exploding, splits the bomb into MiniBombCount clones. They are spread evenly around
 * a circle at ParentInitDistance from its position, starting at StartAngle or at a random whole
 * angle.
 */
using UnityEngine;

public class FragmentationBombBehavior : BombBehavior
{
    public float ParentInitDistance = 0.5f;
    public BombBehavior MiniBomb;
    public int MiniBombCount;
    public bool RandomAngle;

    [ConditionalField(nameof(RandomAngle), false)]
    public float StartAngle = -45;

    protected override void BeforeExplode()
    {
        Vector3 position = transform.position;
        // With 4 mini bombs the step is 90, so starting from -45 they go to -45, -135, -225 and
        // -315 degrees.
        var angleInc = 360f / MiniBombCount;
        float startAngle = StartAngle;
        if (RandomAngle)
        {
            startAngle = Random.Range(0, 360);
        }

        for (int i = 0; i < MiniBombCount; i++)
        {
            var miniBombGo = MiniBomb.gameObject.CloneModel();
            var miniBomb = miniBombGo.GetComponent<BombBehavior>();
            miniBomb.Owner = Owner;
            // The first clone takes this bomb's place in the owner's thrown list; the rest are
            // added after it.
            if (i == 0)
            {
                Owner.ChangeBomb(this, miniBomb);
            }
            else
            {
                Owner.ChangeBomb(null, miniBomb);
            }
            miniBombGo.SetActive(true);
            miniBomb.Initialize();
            var newPos = position + (Vector3) startAngle.DegreeToVector2() * ParentInitDistance;
            miniBomb.RigidBody.position = newPos;

            startAngle -= angleInc;
        }
    }
}
