/*
 * Turns an XML policy document into a dictionary of compiled predicates keyed by resource and
 * action. Each policy element holds at most one child, built recursively into an expression tree
 * where claim elements become ClaimsPrincipal.HasClaim calls and and/or elements combine their
 * children; the tree is then compiled to a delegate. The default instance loads the embedded
 * policies resource lazily and once, through a static Lazy, and GetInstance returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Claims;
using System.Xml;

namespace VALNEVIK.AccountRight.API.Core.Auth
{
    public class AuthorisationPolicy : IAuthorisationPolicy
    {
        public AuthorisationPolicy()
        {
            this.Policies = new Dictionary<ResourceAction, Func<ClaimsPrincipal, bool>>();
        }

        /// <summary>
        /// A later policy with the same resource and action, compared without regard to case,
        /// overwrites the earlier one; any non-policy node or missing attribute aborts loading with
        /// AuthorisationPolicyParseException.
        /// </summary>
        public void Load(XmlNodeList xmlPolicy)
        {
            foreach (XmlNode policyNode in xmlPolicy)
            {
                if (policyNode.Name != "policy")
                {
                    throw new AuthorisationPolicyParseException(string.Format("Unexpected node {0} in document", policyNode.Name));
                }

                XmlAttribute resourceAttribute = policyNode.Attributes["resource"];
                if (resourceAttribute == null || resourceAttribute.Value == null)
                {
                    throw new AuthorisationPolicyParseException("Missing resource attribute on policy");
                }

                XmlAttribute actionAttribute = policyNode.Attributes["action"];
                if (actionAttribute == null || actionAttribute.Value == null)
                {
                    throw new AuthorisationPolicyParseException("Missing action attribute on policy");
                }

                this.Policies[new ResourceAction(resourceAttribute.Value, actionAttribute.Value)] = this.ReadPolicy(policyNode).Compile();
            }
        }

        public static AuthorisationPolicy GetInstance()
        {
            return AuthorisationPolicy.AuthorisationPolicyInstance.Value;
        }

        internal static XmlDocument GetPolicyXml()
        {
            Assembly assembly = typeof(ApiClaimsAuthorisationManager).Assembly;
            var policyXml = new XmlDocument();
            // With no resolver, no external DTDs or entities are fetched while the embedded
            // resource is parsed.
            policyXml.XmlResolver = null;
            using (var xml = assembly.GetManifestResourceStream(PolicyResourceName))
            {
                policyXml.Load(xml);
            }

            return policyXml;
        }

        /// <summary>
        /// No child element means allow all, one child becomes the lambda body, and two or more
        /// throw, e.g. a policy with a claim and an or side by side fails to load.
        /// </summary>
        internal virtual Expression<Func<ClaimsPrincipal, bool>> ReadPolicy(XmlNode node)
        {
            var children = node.ChildNodes.OfType<XmlElement>().ToList();
            if (children.Count == 0)
            {
                // it's an allow-all policy, so return a lambda that always returns true
                var claimParameter = Expression.Parameter(typeof(ClaimsPrincipal), "c");
                return Expression.Lambda<Func<ClaimsPrincipal, bool>>(Expression.Constant(true, typeof(bool)), claimParameter);
            }
            else if (children.Count == 1)
            {
                var claimParameter = Expression.Parameter(typeof(ClaimsPrincipal), "c");
                return Expression.Lambda<Func<ClaimsPrincipal, bool>>(this.ReadNode(children[0], claimParameter), claimParameter);
            }
            else
            {
                throw new AuthorisationPolicyParseException("Policies must have exactly one element");
            }
        }

        /// <summary>
        /// An empty and/or yields true; several children fold left, so a, b, c give ((a op b) op
        /// c). Expression.And and Or are non-short-circuit operators, so every HasClaim in the
        /// group is evaluated.
        /// </summary>
        internal virtual Expression Combine(XmlNode node, Func<Expression, Expression, BinaryExpression> combiner, ParameterExpression claimsParameter)
        {
            var children = node.ChildNodes.OfType<XmlElement>().ToList();
            if (children.Count == 0)
            {
                return Expression.Constant(true);
            }
            else if (children.Count == 1)
            {
                return this.ReadNode(children[0], claimsParameter);
            }
            else
            {
                return children.Skip(1).Aggregate(this.ReadNode(children.First(), claimsParameter), (current, element) => combiner(current, this.ReadNode(element, claimsParameter)));
            }
        }

        /// <summary>
        /// Any element other than claim, or, and throws, so a misspelt tag fails the whole load.
        /// </summary>
        private Expression ReadNode(XmlElement node, ParameterExpression claimsParameter)
        {
            if (node.Name == "claim")
            {
                return this.ReadClaim(node, claimsParameter);
            }

            if (node.Name == "or")
            {
                return Combine(node, Expression.Or, claimsParameter);
            }

            if (node.Name == "and")
            {
                return Combine(node, Expression.And, claimsParameter);
            }

            throw new AuthorisationPolicyParseException("Unknown element");
        }

        /// <summary>
        /// Both values become constants in a call c.HasClaim(claimType, claimValue) on the lambda's
        /// parameter.
        /// </summary>
        private Expression ReadClaim(XmlElement claimElement, ParameterExpression claimsParameter)
        {
            string claimType = claimElement.Attributes["claimType"].Value;
            string claimValue = claimElement.Attributes["claimValue"].Value;

            return Expression.Call(claimsParameter, "HasClaim", null, Expression.Constant(claimType), Expression.Constant(claimValue));
        }

        public Dictionary<ResourceAction, Func<ClaimsPrincipal, bool>> Policies { get; private set; }

        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first callers share one loaded
        /// instance; only policies/policy nodes are passed to Load.
        /// </summary>
        internal static Lazy<AuthorisationPolicy> AuthorisationPolicyInstance = new Lazy<AuthorisationPolicy>(() =>
            {
                var result = new AuthorisationPolicy();
                result.Load(AuthorisationPolicy.GetPolicyXml().SelectNodes("policies/policy"));
                return result;
            });

        private const string PolicyResourceName = "VALNEVIK.AccountRight.API.Core.Auth.policies.xml";
    }
}
