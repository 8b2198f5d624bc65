/*
 * Request to create an application key; Description is required, while ExpiresOn is nullable and
 * may be omitted.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Grant.Bio.Api.ApplicationKeys {
    public class CreateApplicationKeyRequest {
        [Required]
        public string          Description { get; set; }
        public DateTimeOffset? ExpiresOn   { get; set; }
    }
}
