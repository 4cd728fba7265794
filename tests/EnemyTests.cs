/*
 * Enemy cases spawn crawlers, a devil, projectiles and a tower in a hosted game and step time with
 * Do to check chasing, attacks, targeting and damage. Spawn positions are offsets from
 * Scenes.Origin, as the checks against Scenes.Origin plus the same offsets show. Polling loops
 * wait in 0.02 s steps with a cap and stop at the first frame where the event shows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : Play
{
    [Fact]
    public void CrawlerChasesLeapsHitsAndLands()
    {
        Host();
        var crawler = Spawn<EnemyController>(Crawler, new Vector3(0, 0, 12));
        var anim = crawler.GetComponent<Animator>();
        bool leapt = false, footsteps = false;
        // At most 200 steps of 0.02 s, 4 s in all, ending on the first frame the player loses
        // health, so health ends exactly one attackDamage below the maximum.
        for (int i = 0; i < 200 && Me.health.Value == Me.maxHealth; i++)
        {
            Do("wait 0.02");
            // Height above 0.1 is also required, so an InAir tag while still on the ground does
            // not count as a leap.
            leapt |= anim.GetCurrentAnimatorStateInfo(0).IsTag("InAir") && crawler.transform.position.y > 0.1f;
            footsteps |= Object.FindObjectsOfType<AudioSource>().Any(s => s.clip.name == "footstep");
        }
        Assert.True(leapt && footsteps);
        Assert.Equal(Me.maxHealth - crawler.attackDamage, Me.health.Value);
        for (int i = 0; i < 100 && anim.GetCurrentAnimatorStateInfo(0).IsTag("InAir"); i++)
            Do("wait 0.02");
        Assert.True(crawler.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
        Assert.Equal(0, crawler.transform.position.y, 2);
    }

    [Fact]
    public void EnemiesChaseTheClosestLivingPlayer()
    {
        Host();
        Do("peer join", "wait 0.1");
        var other = Game.pcs[1];
        other.transform.position = Scenes.Origin + new Vector3(0, 0, 30);
        Me.transform.position = Scenes.Origin + new Vector3(0, 0, -10);
        var crawler = Spawn<EnemyController>(Crawler, new Vector3(0, 0, 20));
        Do("wait 1");
        // The crawler at z 20 is 10 from the other player at z 30 and 30 from Me at z -10, so it
        // heads to the nearer one.
        Assert.True(crawler.transform.position.z > Scenes.Origin.z + 20);
        other.health.Value = 0;
        Do("wait 2");
        Assert.True(crawler.transform.position.z < Scenes.Origin.z + 20);
        Me.health.Value = 0;
        Do("wait 0.5");
        // With every player dead the enemies must keep updating without a NullReferenceException
        // in the log.
        Assert.DoesNotContain("NullReferenceException", Log);
    }

    [Fact]
    public void DevilThrowsAGrowingProjectileFromAlternatingHands()
    {
        Host();
        var devil = Spawn<DevilController>(Devil, new Vector3(0, 0, 14));
        Do("wait 1");
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "FX_giant_footstep(Clone)");
        Projectile projectile = null;
        for (int i = 0; i < 100 && projectile == null; i++)
        {
            Do("wait 0.02");
            projectile = Object.FindObjectOfType<Projectile>();
        }
        // The first projectile leaves from shootPoint and the next from shootPoint2, which is the
        // hand alternation checked at the end.
        Assert.Equal(devil.shootPoint.position, projectile.transform.position);
        Do("wait 0.5");
        Assert.True(projectile.isTracking);
        Assert.True(projectile.transform.localScale.x > 0.5f);
        Do("wait 0.6");
        Assert.False(projectile.isTracking);
        Do("wait 1");
        Assert.True(projectile == null);
        Assert.True(Me.health.Value < Me.maxHealth);
        Do("wait 0.3");
        Assert.Equal(devil.shootPoint2.position, Object.FindObjectOfType<Projectile>().transform.position);
    }

    [Fact]
    public void ProjectileDetonatesOnContactAndDamagesAllAround()
    {
        Host();
        var hit = Spawn<EnemyController>(Crawler, new Vector3(0, 0, 10));
        var near = Spawn<EnemyController>(Crawler, new Vector3(2, 0, 10));
        var beside = Spawn<EnemyController>(Crawler, new Vector3(0.9f, 0, 10));
        var far = Spawn<EnemyController>(Crawler, new Vector3(-6, 0, 10));
        var projectile = Spawn<Projectile>(Devil.GetComponent<DevilController>().devilProjectilePrefab, new Vector3(0, 0.5f, 6));
        projectile.transform.localScale = Vector3.one;
        projectile.Init(Vector3.forward, 10, 10);
        var playersOnly = Spawn<Projectile>(Devil.GetComponent<DevilController>().devilProjectilePrefab, new Vector3(-6, 0.5f, 6));
        playersOnly.transform.localScale = Vector3.one;
        playersOnly.Init(Vector3.forward, 10, 10, MF.TargetType.Player);
        Do("wait 0.5");
        Assert.True(projectile == null && playersOnly == null);
        // The projectile from z 6 hits the crawler at z 10; it, the one 0.9 to the side and the
        // one 2 away each drop from 20 to 10, while the crawler at x -6 keeps 20 because the
        // second projectile targets players only.
        Assert.Equal((10, 10, 10, 20), (hit.health.Value, beside.health.Value, near.health.Value, far.health.Value));
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "FX_explosion(Clone)");
    }

    [Fact]
    public void TowerAimsAtTheClosestEnemyAndShootsIt()
    {
        Host();
        var tower = Spawn<Tower>(Game.allDeployables[0].deployablePrefab, new Vector3(0, 0, 2));
        var crawler = Spawn<EnemyController>(Crawler, new Vector3(6, 0, 14));
        // From the tower at z 2, the crawler at (6, 14) is about 13.4 away, this one at z 19.5 is
        // 17.5 away and the hidden one at (-6, 10) is 10 away, but the wall near that last line's
        // midpoint (-3, 6) blocks it.
        Spawn<EnemyController>(Crawler, new Vector3(0, 0, 19.5f));
        var hidden = Spawn<EnemyController>(Crawler, new Vector3(-6, 0, 10));
        var wall = new GameObject("Wall") { layer = Scenes.LevelLayer };
        wall.transform.position = Scenes.Origin + new Vector3(-3, 1, 6.4f);
        wall.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2, 1.5f);
        crawler.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 0;
        hidden.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 0;
        Do("wait 0.5");
        // A dot product above 0.99 means the muzzle points within about 8 degrees of the crawler.
        Assert.True(Vector3.Dot(tower.shootPoint.forward, (crawler.transform.position - tower.shootPoint.position).normalized) > 0.99f);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "MuzzleFlash(Clone)");
        Do("wait 2");
        Assert.True(crawler.health.Value < 20);
        tower.health = 0;
        Do("wait 0.1");
        Assert.True(tower == null);
    }
}
